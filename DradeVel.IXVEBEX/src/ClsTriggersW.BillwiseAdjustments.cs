/*
 * Reads an adjustment voucher's lines for billwise adjustment and returns each line's rates,
 * identifiers and amount, with row 0 carrying the voucher's gross total. It checks that the rate
 * keys passed in name a tax column, turns the preference field mappings into aliased column
 * references and builds a SELECT list from them in transaction or base currency. After rejecting
 * voucher types of certain groups and checking for a place-of-supply column, it runs one query
 * grouped per body line, reads each row into ClsNotesTaxRates and totals tax, taxable value,
 * round-off, charges and discount. Failures come back through sErrMsg and the log, never as
 * exceptions.
 */
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using System.Data;
using System.Text;
using System.Globalization;

namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {
        #region GetBillwiseAdjReceiptData
        /// <summary>
        /// Gets the billwise tax data of an adjustment voucher.
        /// </summary>
        /// <returns>List of billwise adj/ref entries</returns>
        public List<ClsNotesTaxRates> GetBillwiseAdjVoucherData(int iYearId, int iCompId, int iVType, string sVNo, string sRatesColumnNames, bool bReportTransCurrency, ref string sErrMsg)
        {
            // Returns one entry per body line of the voucher. Entry 0 also carries the voucher
            // total in dInvoiceValue. On any early exit or exception the list is returned as built
            // so far, often empty, and sErrMsg says why.
            List<ClsNotesTaxRates> lstview = new List<ClsNotesTaxRates>();
            ClsNotesTaxRates oTaxrates = new ClsNotesTaxRates();  

            // error receives GetData's messages for the voucher-group and place-of-supply lookups;
            // the line query reports into strBDate, which is what the failure branch logs.
            string error = string.Empty;
            string strBDate = string.Empty;
            // iPOS, iBusinessTypes and dtInvoiceDate start at 0, 0 and empty, so a first row with
            // an empty place of supply, empty business type or zero date reports these defaults.
            int iPOS = 0;
            int iBusinessTypes = 0;
            string dtInvoiceDate = "";
            try
            {
                #region [ Sales Invoice - Invoice Header Details ]

                string Columns;

                // sRatesColumnNames is a '^'-separated list of "key,column" pairs, for example
                // "CGSTInp,Col1^SGSTInp,Col2". Every pair needs a comma, because index 1 is read
                // without a length check.
                var arrRatesColumnNames = sRatesColumnNames.Split('^');
                Columns = string.Empty;

                // Columns only gates the mapping check below. It is replaced by the generated
                // select list before it goes into the query.
                foreach (var rows in arrRatesColumnNames)
                {
                    // Only parts 0 and 1 of a pair are read, so extra parts are ignored; keys are
                    // compared after Trim, so " CGSTInp " still matches.
                    var arrRatesColumns = rows.Split(',');
                    if (arrRatesColumns[0].Trim() == "CGSTInp")
                    {
                        // CGSTInp assigns rather than appends, so a CGSTInp pair that comes after
                        // other keys replaces their text; since only emptiness is tested, one
                        // recognised key in any position is enough to pass.
                        Columns = "TBD." + arrRatesColumns[1].Trim() + "  CGST";
                    }
                    if (arrRatesColumns[0].Trim() == "SGSTInp")
                    {
                        Columns = Columns + ",TBD." + arrRatesColumns[1].Trim() + "  SGST"; ;
                    }
                    if (arrRatesColumns[0].Trim() == "IGSTInp")
                    {
                        Columns = Columns + ",TBD." + arrRatesColumns[1].Trim() + "  IGST";
                    }
                    if (arrRatesColumns[0].Trim() == "CessInp")
                    {
                        Columns = Columns + ",TBD." + arrRatesColumns[1].Trim() + "  Cess";
                    }
                }
                // No recognised Inp key means the voucher type has no rate mapping. Nothing is
                // queried and an empty list is returned.
                if (Columns == "")
                {
                    // The type is reported before any preference lookup, so an unmapped type costs
                    // no database call; the same text goes to sErrMsg and to the log.
                    sErrMsg = "Vouchertype (i.e " + iVType + ") is does not mapped in preferences level.";
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " " + "[ClsTriggersW] GetBillwiseAdjVoucherData" + " : " + "Vouchertype (i.e " + iVType + ") is does not mapped in preferences level. ");
                    return lstview;
                }

                // strQry first collects only the SELECT column list; after that is copied into
                // Columns, a new builder is made for the whole statement further down.
                StringBuilder strQry = new StringBuilder();
                string hCGST = string.Empty;
                string hSGST = string.Empty;
                string hIGST = string.Empty;
                string hCess = string.Empty;
                string hTaxableValue = string.Empty;
                // hRoundOff, hOtherCharges and hDiscount hold the current row's cell text in the
                // reader loop before it is parsed.
                string hRoundOff = string.Empty;
                string hOtherCharges = string.Empty;
                string hDiscount = string.Empty;
                string hCessAmount = string.Empty;
                string hCessAmount1 = string.Empty;
                string hCessAmount2 = string.Empty;
                string hCessAmount3 = string.Empty;
                // Collects every expression the SELECT uses outside SUM, each with a leading
                // comma; it is appended to the GROUP BY list, since a grouped query may only
                // select such expressions when they are grouped.
                string additionColumns = string.Empty;
                // The footer flags stay false unless the mapping's iHBSFM is 4; they decide both
                // the literal flag columns and how the reader totals round-off, charges and
                // discount.
                bool bFooterRoundOff = false;
                bool bFooterOthChg = false;
                bool bFooterDiscount = false;
                bool bCess1Addition = false;
                bool bCess2Addition = false;
                bool bCess4Addition = false;

                // Each slot ends up holding an aliased reference such as "TBD.X" or stays empty;
                // which slots are filled picks the SELECT branch below.
                string citInputCol = string.Empty;
                string cstInputCol = string.Empty;
                string igstInputCol = string.Empty;
                string txableinputCol = string.Empty;
                string roundoffInputCol = string.Empty;
                string othrchgInputCol = string.Empty;
                string dsCessInputCol = string.Empty;
                string dsCessInputCol1 = string.Empty;
                string dsCessInputCol2 = string.Empty;
                string dsCessInputCol3 = string.Empty;
                string dsCessInputCol4 = string.Empty;
                // The preference mapping decides which screen columns hold each rate, amount and
                // footer value for this company, voucher type and year.
                List<GSTFieldsMapping> Fields = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompId, iVType, "", iYearId, ref strError);

                // With no mappings every slot stays empty, so the all-zero SELECT branch is used
                // and only the identifiers and InvoiceValue carry data.
                if (Fields != null && Fields.Count > 0)
                {
                    // Only these parameter names are kept. Names are trimmed after the match, so a
                    // mapped name with surrounding spaces is dropped here, not kept.
                    var lstFlds = new List<string>() { "crt", "camt", "srt", "samt", "irt", "iamt", "csrt", "csamt", "txval", "roundoff", "OtherCharges", "Discount", "CesNonAdVal", "StateCes", "StateCesNonAdvlAmt" };
                    Fields = Fields.Where(x => (lstFlds.Any(y => y == x.sParameterName))).ToList();
                    Fields.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                    // crt and srt are grouped because CGST and SGST are only ever used together in
                    // the select list built below.
                    List<GSTFieldsMapping> listaxcrt = Fields.Where(x => (x.sParameterName == "crt" || x.sParameterName == "srt")).ToList();
                    // These lists only test presence; each block re-filters Fields and takes
                    // element [0], so a parameter mapped more than once uses its first mapping.
                    List<GSTFieldsMapping> listaxirt = Fields.Where(x => (x.sParameterName == "irt")).ToList();
                    List<GSTFieldsMapping> listaxcsrt = Fields.Where(x => (x.sParameterName == "csrt")).ToList();
                    List<GSTFieldsMapping> listtaxableval = Fields.Where(x => (x.sParameterName == "txval")).ToList();
                    List<GSTFieldsMapping> listRoundOffInp = Fields.Where(x => (x.sParameterName == "roundoff")).ToList();
                    List<GSTFieldsMapping> listOtherCharges = Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList();
                    List<GSTFieldsMapping> listDiscount = Fields.Where(x => (x.sParameterName == "Discount")).ToList();
                    List<GSTFieldsMapping> listCesNonAdVal = Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList();
                    List<GSTFieldsMapping> listStateCes = Fields.Where(x => (x.sParameterName == "StateCes")).ToList();
                    List<GSTFieldsMapping> listStateCesNonAdvlAmt = Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList();

                    // Once crt or srt is present, both are read by index [0], so a mapping that
                    // has either one needs the other as well.
                    if (listaxcrt.Count > 0)
                    {
                        // A mapping with an empty sColumn leaves the slot empty, as if the
                        // parameter were not mapped.
                        if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "crt")).ToList()[0].sColumn))
                        {
                            // The table name and year form the physical table name, which is then
                            // swapped for the alias used in the FROM clause. For example, with
                            // sTableName "tCore_IndtaBodyScreenData_" and year 5,
                            // "tCore_IndtaBodyScreenData_5.X" becomes "TBD.X". Any other table
                            // name stays as it is and must be joined under that name.
                            citInputCol = Fields.Where(x => (x.sParameterName == "crt")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "crt")).ToList()[0].sColumn;
                            // Footer columns become TFT references; TFT is joined per header, so a
                            // footer value appears on every line of the voucher.
                            citInputCol = citInputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                        }
                        if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "srt")).ToList()[0].sColumn))
                        {
                            cstInputCol = Fields.Where(x => (x.sParameterName == "srt")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "srt")).ToList()[0].sColumn;
                            cstInputCol = cstInputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                        }
                    }
                    if (listaxirt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "irt")).ToList()[0].sColumn))
                        {
                            // The IGST slot alone selects the IGST-only branch; together with CGST
                            // or SGST it selects the combined branch.
                            igstInputCol = Fields.Where(x => (x.sParameterName == "irt")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "irt")).ToList()[0].sColumn;
                            igstInputCol = igstInputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                        }
                    }
                    if (listaxcsrt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "csrt")).ToList()[0].sColumn))
                        {
                            // csrt fills dsCessInputCol, the only cess slot whose rate column is
                            // itself selected; the other cess slots contribute only their Val
                            // amounts.
                            dsCessInputCol = Fields.Where(x => (x.sParameterName == "csrt")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "csrt")).ToList()[0].sColumn;
                            dsCessInputCol = dsCessInputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                        }
                    }
                    if (listtaxableval.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "txval")).ToList()[0].sColumn))
                        {
                            // When txval is mapped, its Val column supplies TaxableValue directly
                            // and the rate-derived formulas below are skipped.
                            txableinputCol = Fields.Where(x => (x.sParameterName == "txval")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "txval")).ToList()[0].sColumn;
                            txableinputCol = txableinputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                        }
                    }
                    if (listRoundOffInp.Count > 0)
                    {
                        // Round-off is only taken when iHBSFM is 3 or 4. Any other value leaves
                        // roundoffInputCol empty, and the select emits a zero RoundOff.
                        if (Fields.Where(x => (x.sParameterName == "roundoff")).ToList()[0].iHBSFM == 3 || Fields.Where(x => (x.sParameterName == "roundoff")).ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "roundoff")).ToList()[0].sColumn))
                            {
                                // A line-level round-off (iHBSFM 3) still fills roundoffInputCol
                                // here, but only the footer flag makes the SELECT read it.
                                roundoffInputCol = Fields.Where(x => (x.sParameterName == "roundoff")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "roundoff")).ToList()[0].sColumn;
                                roundoffInputCol = roundoffInputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            // iHBSFM 4 marks a footer value. It is later counted once per voucher
                            // instead of once per line.
                            if (Fields.Where(x => (x.sParameterName == "roundoff")).ToList()[0].iHBSFM == 4)
                            {
                                bFooterRoundOff = true;
                            }
                        }
                    }
                    if (listOtherCharges.Count > 0)
                    {
                        // Other charges follow the same 3-or-4 rule as round-off. Only 4 sets the
                        // footer flag.
                        if (Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].iHBSFM == 3 || Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].sColumn))
                            {
                                // Unlike round-off, other charges are selected whenever the slot
                                // is filled, at iHBSFM 3 or 4; the flag only changes how the
                                // reader totals them.
                                othrchgInputCol = Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].sColumn;
                                othrchgInputCol = othrchgInputCol.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            if (Fields.Where(x => (x.sParameterName == "OtherCharges")).ToList()[0].iHBSFM == 4)
                            {
                                bFooterOthChg = true;
                            }
                        }
                    }
                    if (listDiscount.Count > 0)
                    {
                        // The discount column is held in dsCessInputCol1. It is only selected when
                        // the footer flag is also set (iHBSFM 4).
                        if (Fields.Where(x => (x.sParameterName == "Discount")).ToList()[0].iHBSFM == 3 || Fields.Where(x => (x.sParameterName == "Discount")).ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "Discount")).ToList()[0].sColumn))
                            {
                                // Discount is aliased like every other slot, so a footer discount
                                // becomes a TFT reference repeated on each line.
                                dsCessInputCol1 = Fields.Where(x => (x.sParameterName == "Discount")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "Discount")).ToList()[0].sColumn;
                                dsCessInputCol1 = dsCessInputCol1.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            if (Fields.Where(x => (x.sParameterName == "Discount")).ToList()[0].iHBSFM == 4)
                            {
                                bFooterDiscount = true;
                            }
                        }
                    }
                    if (listCesNonAdVal.Count > 0)
                    {
                        // The non-ad-valorem cess, the state cess and the state non-ad-valorem
                        // cess each go into their own dsCessInputCol slot. Each one feeds
                        // CessAmount further down.
                        if (Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].iHBSFM == 3 || Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].sColumn))
                            {
                                // CessAmount adds every filled cess slot, whether its mapping is 3
                                // or 4.
                                dsCessInputCol2 = Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].sColumn;
                                dsCessInputCol2 = dsCessInputCol2.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            if (Fields.Where(x => (x.sParameterName == "CesNonAdVal")).ToList()[0].iHBSFM == 4)
                            {
                                bCess1Addition = true;
                            }
                        }
                    }
                    if (listStateCes.Count > 0)
                    {
                        if (Fields.Where(x => (x.sParameterName == "StateCes")).ToList()[0].iHBSFM == 3 || Fields.Where(x => (x.sParameterName == "StateCes")).ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "StateCes")).ToList()[0].sColumn))
                            {
                                // The state cess slot enters the total through its Val twin in
                                // CessAmount, like the non-ad-valorem slots.
                                dsCessInputCol3 = Fields.Where(x => (x.sParameterName == "StateCes")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "StateCes")).ToList()[0].sColumn;
                                dsCessInputCol3 = dsCessInputCol3.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            if (Fields.Where(x => (x.sParameterName == "StateCes")).ToList()[0].iHBSFM == 4)
                            {
                                bCess2Addition = true;
                            }
                        }
                    }
                    if (listStateCesNonAdvlAmt.Count > 0)
                    {
                        if (Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].iHBSFM == 3 || Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].sColumn))
                            {
                                dsCessInputCol4 = Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].sTableName + iYearId.ToString() + "." + Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].sColumn;
                                dsCessInputCol4 = dsCessInputCol4.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            if (Fields.Where(x => (x.sParameterName == "StateCesNonAdvlAmt")).ToList()[0].iHBSFM == 4)
                            {
                                bCess4Addition = true;
                            }
                        }
                    }

                }

                // Both branches emit the same column names in the same order. With
                // bReportTransCurrency true, amounts stay in transaction currency. Otherwise every
                // amount is multiplied by the exchange rate.
                if (bReportTransCurrency == true)
                {
                    // Each rate column ends in "Input", and replacing that with "Val" gives the
                    // matching amount column. For example, "TBD.CGSTInput" becomes "TBD.CGSTVal".
                    // Rates are selected as they stand and amounts come from the Val twin.
                    if ((!string.IsNullOrEmpty(citInputCol) || !string.IsNullOrEmpty(cstInputCol)) && !string.IsNullOrEmpty(igstInputCol))
                    {
                        // This branch needs IGST plus CGST or SGST; every line then carries both
                        // rate sets, and whether IGST is positive decides which set Rate,
                        // TaxableValue and InvValue use.
                        strQry.AppendFormat("CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IGST," +
                                        "CAST(ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount," +
                                        "CAST(ISNULL(" + citInputCol + ",0) as decimal(20,2)) CGST," +
                                        "CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount," +
                                        "CAST(ISNULL(" + cstInputCol + ",0) as decimal(20,2)) SGST," +
                                        "CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        // Rate is the IGST rate when IGST is positive, otherwise CGST plus SGST.
                        // For example, 9 + 9 gives 18.000.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + citInputCol + ",0) as decimal(10,3)) + CAST(ISNULL(" + cstInputCol + ",0) as decimal(10,3))) END as Rate,");
                        // ValidRate is 1 only when the rate, or the CGST+SGST sum, exactly equals
                        // one of the listed slab values. Sums are compared at 5 decimals, so 9.005
                        // + 9.005 = 18.01 does not match.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + citInputCol + ", 0) as decimal(20,5)) + CAST(ISNULL(" + cstInputCol + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        // Without txval the TaxableValue column is produced inside this branch;
                        // with it, the column is produced once after the branches and this branch
                        // only adds it into InvValue.
                        if (string.IsNullOrEmpty(txableinputCol))
                        {
                            // Without a taxable-value mapping, taxable value is derived from the
                            // tax as 100 / rate * amount. For example, CGST+SGST rates 9 + 9 and
                            // amounts 90 + 90 give 100 / 18 * 180 = 1000. NULLIF turns a zero rate
                            // or amount into NULL, so a zero rate gives 0 instead of a
                            // divide-by-zero error.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                            // When all rates are zero, the line has no tax to derive from, so
                            // InvValue falls back to the negated mAmount2 of the data row.
                            // Otherwise it is the tax amount plus the derived taxable value.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + igstInputCol + ",0) + ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast( SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, InvValue is the tax amount plus that
                            // column's Val twin.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + igstInputCol + ",0) + ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        // Rates and Val columns appear outside SUM in Rate, ValidRate and
                        // InvValue, so they are repeated here for GROUP BY.
                        additionColumns += ",ISNULL(" + igstInputCol + ",0),ISNULL(" + citInputCol + ",0),ISNULL(" + cstInputCol + ",0),ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0),ISNULL(" + citInputCol.Replace("Input", "Val") + ",0),ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0)";

                    }
                    else if (!string.IsNullOrEmpty(igstInputCol))
                    {
                        // With only IGST mapped, CGST and SGST are fixed zero columns. This keeps
                        // the result shape the same for the reader loop.
                        strQry.AppendFormat("CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        // With only IGST mapped, Rate is the IGST rate as stored, and ValidRate
                        // tests just that one value against the list.
                        strQry.AppendFormat("CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) Rate,");
                        strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(txableinputCol))
                        {
                            // An IGST rate of 12 and amount 120 give 100 / 12 * 120, rounded at
                            // two places to 1000.00; a zero rate gives 0 through NULLIF and
                            // ISNULL.
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                            // The mAmount2 fallback only looks at the IGST rate here; with rate
                            // 12, amount 120 and derived 1000, InvValue is 1120.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With txval mapped, InvValue is the IGST amount plus the taxable Val,
                            // so 120 and 1000 give 1120.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        // Only the IGST rate and its Val are grouped, as no other tax column is
                        // read in this branch.
                        additionColumns += ",ISNULL(" + igstInputCol + ",0),ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(citInputCol) && !string.IsNullOrEmpty(cstInputCol))
                    {
                        // Reached when IGST is not mapped and both CGST and SGST are; a type with
                        // only one of CGST or SGST and no IGST falls through to the all-zero
                        // branch.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(" + citInputCol + ",0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(" + cstInputCol + ",0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        // The CGST+SGST rate is cast to decimal(10,3) before adding, so three
                        // decimals survive. For example, 2.5 + 2.5 gives 5.000.
                        strQry.AppendFormat("CAST(ISNULL(" + citInputCol + ",0) as decimal(10,3)) + CAST(ISNULL(" + cstInputCol + ",0) as decimal(10,3)) Rate,");
                        // 2.5 + 2.5 = 5 matches a listed value and gives 1; 2.5 + 3 = 5.5 does not
                        // and gives 0.
                        strQry.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + citInputCol + ", 0) as decimal(20,5)) + CAST(ISNULL(" + cstInputCol + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(txableinputCol))
                        {
                            // Rates 2.5 + 2.5 with amounts 25 + 25 give 100 / 5 * 50 = 1000.
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                            // With those numbers InvValue is 25 + 25 + 1000 = 1050; when both
                            // rates are 0 it is the negated mAmount2 instead.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With txval, 25 + 25 and a taxable Val of 1000 give 1050.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        // Only the two rate columns and their Val twins are grouped here.
                        additionColumns += ",ISNULL(" + citInputCol + ",0),ISNULL(" + cstInputCol + ",0),ISNULL(" + citInputCol.Replace("Input", "Val") + ",0),ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // Nothing is mapped, so every tax column is a zero literal. The later
                        // readers still find every column they expect.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        // ValidRate is 0, so a voucher with no rate mapping always reports an
                        // invalid rate, and InvValue is 0, not the mAmount2 fallback. The column
                        // order differs from the other branches, which the reader does not mind
                        // because it finds columns by name.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,"
                                          + "CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    // A mapped taxable column always supplies TaxableValue here. When no rate is
                    // mapped either, a zero TaxableValue is emitted so the column still exists.
                    if (!string.IsNullOrEmpty(txableinputCol))
                    {
                        // Every branch with txval mapped leaves TaxableValue to this line, so the
                        // column is listed once; here the value is not converted by the exchange
                        // rate.
                        strQry.AppendFormat("CAST(ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                        additionColumns += ",ISNULL(" + txableinputCol.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(citInputCol) && string.IsNullOrEmpty(cstInputCol) && string.IsNullOrEmpty(igstInputCol) && string.IsNullOrEmpty(txableinputCol))
                    {
                        // A branch with a rate mapped but no txval has already emitted
                        // TaxableValue, so this covers only the nothing-mapped case; either way
                        // the column appears exactly once.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }
                    // RoundOff is only read from the screen when it is a footer value. A
                    // line-level round-off mapping (iHBSFM 3) still yields zero here.
                    if (bFooterRoundOff == true)
                    {
                        if (!string.IsNullOrEmpty(roundoffInputCol))
                        {
                            strQry.AppendFormat("CAST(ISNULL(" + roundoffInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            additionColumns += ",ISNULL(" + roundoffInputCol.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // The flag can be set with an empty slot when an iHBSFM 4 mapping has
                            // no sColumn; RoundOff is then 0 but still treated as a footer value.
                            strQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }
                        // The flag is selected as a literal so each row tells the reader loop how
                        // to total round-off.
                        strQry.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        // Without the footer flag every row's RoundOff is 0, so the line-level sum
                        // taken after the loop adds nothing.
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strQry.Append("0 bFooterRoundOff,");
                    }

                    if (!string.IsNullOrEmpty(othrchgInputCol))
                    {
                        // An iHBSFM 3 mapping selects each line's own charge, which the reader
                        // sums over all rows; an iHBSFM 4 mapping repeats the footer value on each
                        // row, which is added once.
                        strQry.AppendFormat("CAST(ISNULL(" + othrchgInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                        additionColumns += ",ISNULL(" + othrchgInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }
                    if (bFooterOthChg == true)
                    {
                        // These literal flags are the same on every row, so the reader can judge
                        // the whole voucher from row 0.
                        strQry.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterOthChg,");
                    }
                    // Discount is selected only as a footer value. The reader loop subtracts it
                    // once, from the first row.
                    if (!string.IsNullOrWhiteSpace(dsCessInputCol1) && bFooterDiscount == true)
                    {
                        // An iHBSFM 3 discount mapping therefore yields 0 on every row, and
                        // nothing is subtracted for it.
                        strQry.AppendFormat("CAST(ISNULL(" + dsCessInputCol1.Replace("Input", "Val") + ",0) as decimal(20,2)) Discount,");
                        additionColumns += ",ISNULL(" + dsCessInputCol1.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    // The flag can be 1 with Discount 0 when the footer mapping has no column;
                    // subtracting 0 then leaves the total as it is.
                    if (bFooterDiscount == true)
                    {
                        strQry.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterDiscount,");
                    }
                    List<string> Cess = new List<string>();

                    // Cess (the rate) comes from the cess rate column itself. CessAmount adds the
                    // Val twins of every mapped cess column. For example, 12.50 + 3.00 gives
                    // 15.50.
                    if (!string.IsNullOrEmpty(dsCessInputCol))
                    {
                        Cess.Add("CAST(ISNULL(" + dsCessInputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // Cess is the cess rate, read into the entry's Cess field; the rate is not
                        // part of the total.
                        strQry.Append("CAST(ISNULL(" + dsCessInputCol + ",0) as decimal(20,2)) Cess,");
                        additionColumns += ",ISNULL(" + dsCessInputCol + ",0),ISNULL(" + dsCessInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) Cess,");
                    }

                    if (!string.IsNullOrEmpty(dsCessInputCol2))
                    {
                        Cess.Add("CAST(ISNULL(" + dsCessInputCol2.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // Only the Val twin of the non-ad-valorem cess is grouped, as that is all
                        // the SELECT reads from it.
                        additionColumns += ",ISNULL(" + dsCessInputCol2.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(dsCessInputCol3))
                    {
                        Cess.Add("CAST(ISNULL(" + dsCessInputCol3.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        additionColumns += ",ISNULL(" + dsCessInputCol3 + ",0),ISNULL(" + dsCessInputCol3.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(dsCessInputCol4))
                    {
                        Cess.Add("CAST(ISNULL(" + dsCessInputCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        additionColumns += ",ISNULL(" + dsCessInputCol4.Replace("Input", "Val") + ",0)";
                    }


                    if (Cess.Count > 0)
                    {
                        // With, say, the cess rate column and the state cess both mapped, this
                        // gives one summed column "(CAST(...) + CAST(...)) CessAmount" per line.
                        string HeaderFields = "(" + string.Join(" + ", Cess) + ")";
                        strQry.AppendFormat("{0} CessAmount", HeaderFields);
                    }
                    else
                    {
                        // CessAmount is the last column and has no trailing comma. Every column
                        // before it must end with one.
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) CessAmount");
                    }
                    additionColumns += ",mCurrency.fExchangeRate";
                    if (strQry != null)
                    {
                        // Columns now holds the complete select list, ending with CessAmount and
                        // no comma.
                        Columns = strQry.ToString();
                    }
                }
                else
                {
                    // This branch repeats the four cases and column names of the
                    // transaction-currency branch; only amounts are multiplied by the exchange
                    // rate, never rates. A column added to one branch needs the same in the other.
                    if ((!string.IsNullOrEmpty(citInputCol) || !string.IsNullOrEmpty(cstInputCol)) && !string.IsNullOrEmpty(igstInputCol))
                    {
                        // ISNULL(fExchangeRate, 1) leaves amounts unchanged when the line has no
                        // foreign-currency row, because mCurrency is left-joined.
                        strQry.AppendFormat("CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(" + citInputCol + ",0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(" + cstInputCol + ",0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + citInputCol + ",0) as decimal(10,3)) + CAST(ISNULL(" + cstInputCol + ",0) as decimal(10,3))) END as Rate,");
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + citInputCol + ", 0) as decimal(20,5)) + CAST(ISNULL(" + cstInputCol + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(txableinputCol))
                        {
                            // Here SUM is taken over converted amounts, so the derived taxable
                            // value is also in base currency. For example, a rate of 18, an amount
                            // of 180 and an exchange rate of 2 give 100 / 18 * 360 = 2000.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                            // With rate 18, amount 180 and exchange rate 2, InvValue is 360 + 2000
                            // = 2360; the zero-rate fallback uses mAmount2 as stored, without the
                            // exchange rate.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + igstInputCol + ",0) + ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) *  SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // Tax and taxable Val columns are both multiplied here: with IGST 0,
                            // rates 9 + 9, amounts 90 + 90 and taxable 1000 at exchange rate 2
                            // give 180 + 180 + 2000 = 2360.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + igstInputCol + ",0) + ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + igstInputCol + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        // Same grouped set as in the transaction-currency branch; fExchangeRate
                        // itself is added at the end.
                        additionColumns += ",ISNULL(" + igstInputCol + ",0),ISNULL(" + citInputCol + ",0),ISNULL(" + cstInputCol + ",0),ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0),ISNULL(" + citInputCol.Replace("Input", "Val") + ",0),ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0)";

                    }
                    else if (!string.IsNullOrEmpty(igstInputCol))
                    {
                        strQry.AppendFormat("CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) Rate,");
                        strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + igstInputCol + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(txableinputCol))
                        {
                            // An IGST rate of 12, amount 120 and exchange rate 1.5 give 100 / 12 *
                            // 180 = 1500.
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                            // With those numbers InvValue is 180 + 1500 = 1680.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + igstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + igstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With txval, 120 and 1000 at exchange rate 1.5 give 180 + 1500 =
                            // 1680.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + igstInputCol + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        additionColumns += ",ISNULL(" + igstInputCol + ",0),ISNULL(" + igstInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(citInputCol) && !string.IsNullOrEmpty(cstInputCol))
                    {
                        // Same shape as the transaction-currency CGST+SGST branch, with the CGST
                        // and SGST amounts converted.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(" + citInputCol + ",0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(" + cstInputCol + ",0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        // Rates are never converted, so Rate and ValidRate match the
                        // transaction-currency branch exactly.
                        strQry.AppendFormat("CAST(ISNULL(" + citInputCol + ",0) as decimal(10,3)) + CAST(ISNULL(" + cstInputCol + ",0) as decimal(10,3)) Rate,");
                        strQry.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + citInputCol + ", 0) as decimal(20,5)) + CAST(ISNULL(" + cstInputCol + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(txableinputCol))
                        {
                            // Rates 2.5 + 2.5, amounts 25 + 25 and exchange rate 2 give 100 / 5 *
                            // 100 = 2000.
                            strQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                            // With those numbers InvValue is 50 + 50 + 2000 = 2100.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + citInputCol + ") as decimal(20, 2)) + cast(SUM(" + cstInputCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + citInputCol.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + cstInputCol.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // In this branch the Val columns are added without the exchange-rate
                            // factor, unlike the IGST branches above.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + citInputCol + ",0) + ISNULL(" + cstInputCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + citInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        additionColumns += ",ISNULL(" + citInputCol + ",0),ISNULL(" + cstInputCol + ",0),ISNULL(" + citInputCol.Replace("Input", "Val") + ",0),ISNULL(" + cstInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                            "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        // As in the other zero branch, ValidRate is 0 and InvValue is 0 whatever
                        // the exchange rate.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,"
                                          + "CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    if (!string.IsNullOrEmpty(txableinputCol))
                    {
                        // The taxable value is converted with the same exchange-rate default of 1
                        // as the tax amounts.
                        strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + txableinputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                        // The plain Val expression is grouped; the converted form is built from it
                        // and fExchangeRate, which is grouped as well.
                        additionColumns += ",ISNULL(" + txableinputCol.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(citInputCol) && string.IsNullOrEmpty(cstInputCol) && string.IsNullOrEmpty(igstInputCol) && string.IsNullOrEmpty(txableinputCol))
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }
                    if (bFooterRoundOff == true)
                    {
                        if (!string.IsNullOrEmpty(roundoffInputCol))
                        {
                            // A footer round-off is converted like the amounts, and the reader
                            // adds row 0's value once.
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + roundoffInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            additionColumns += ",ISNULL(" + roundoffInputCol.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }
                        strQry.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strQry.Append("0 bFooterRoundOff,");
                    }

                    if (!string.IsNullOrEmpty(othrchgInputCol))
                    {
                        // Other charges are converted per row, then summed or taken once by the
                        // same flag rule as in the transaction-currency branch.
                        strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + othrchgInputCol.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                        additionColumns += ",ISNULL(" + othrchgInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }
                    if (bFooterOthChg == true)
                    {
                        strQry.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrWhiteSpace(dsCessInputCol1) && bFooterDiscount == true)
                    {
                        // The footer discount is converted before the reader subtracts its
                        // absolute value once.
                        strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + dsCessInputCol1.Replace("Input", "Val") + ",0) as decimal(20,2)) Discount,");
                        additionColumns += ",ISNULL(" + dsCessInputCol1.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (bFooterDiscount == true)
                    {
                        strQry.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterDiscount,");
                    }
                    // Cess collects converted amount expressions, so CessAmount is in base
                    // currency while Cess, the rate, is not.
                    List<string> Cess = new List<string>();

                    if (!string.IsNullOrEmpty(dsCessInputCol))
                    {
                        Cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + dsCessInputCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // The cess rate stays unconverted; only the amounts inside CessAmount are
                        // multiplied.
                        strQry.Append("CAST(ISNULL(" + dsCessInputCol + ",0) as decimal(20,2)) Cess,");
                        additionColumns += ",ISNULL(" + dsCessInputCol + ",0),ISNULL(" + dsCessInputCol.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) Cess,");
                    }

                    if (!string.IsNullOrEmpty(dsCessInputCol2))
                    {
                        Cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + dsCessInputCol2.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        additionColumns += ",ISNULL(" + dsCessInputCol2.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(dsCessInputCol3))
                    {
                        Cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + dsCessInputCol3.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        additionColumns += ",ISNULL(" + dsCessInputCol3 + ",0),ISNULL(" + dsCessInputCol3.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(dsCessInputCol4))
                    {
                        Cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + dsCessInputCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        additionColumns += ",ISNULL(" + dsCessInputCol4.Replace("Input", "Val") + ",0)";
                    }

                    if (Cess.Count > 0)
                    {
                        string HeaderFields = "(" + string.Join(" + ", Cess) + ")";
                        strQry.AppendFormat("{0} CessAmount", HeaderFields);
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) CessAmount");
                    }
                    // fExchangeRate is used outside SUM in nearly every converted column, so it
                    // must be grouped; it closes additionColumns in both branches.
                    additionColumns += ",mCurrency.fExchangeRate";
                    if (strQry != null)
                    {
                        Columns = strQry.ToString();
                    }
                }
                // Stays empty when the group lookup returns no row, or returns null because it
                // failed; in both cases the voucher type is accepted and the method goes on.
                string sRejectedVoucherName = string.Empty;
                // Masking with 0xff00 keeps the high byte of the voucher type, which picks its
                // group. A row comes back only when this voucher type is in one of the listed
                // groups.
                string strVoucherGroupQry = "select sName from cCOre_Vouchers_" + iYearId.ToString() + " where (iVoucherType&0xff00) in (4608,4864,4096,3840) and  iVoucherType = " + iVType.ToString();

                DataSet dsVoucherGroup = objBLreg.GetData(strVoucherGroupQry, ref error, iCompId);

                if (dsVoucherGroup != null)
                {
                    if (dsVoucherGroup.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row's name is used; the query filters on a single voucher
                        // type, so at most that one type can match.
                        sRejectedVoucherName = Convert.ToString(dsVoucherGroup.Tables[0].Rows[0]["sName"]);
                    }
                }

                // A name found means the voucher belongs to a rejected group. The method stops
                // with that name in the message.
                if (sRejectedVoucherName != "")
                {
                    // The list is still empty here, so callers get no rows together with this
                    // message.
                    sErrMsg = sRejectedVoucherName + " is wrong, Please choose the right voucher for billwise adjustment.";
                    return lstview;
                }

                bool bSLEnabled = false;
                string SLQry = string.Empty;
                // With GST sub-ledgers on, the statement below joins the tag table and sub-ledger
                // master, selects the matched sub-ledger id and filters on its iTreeId; otherwise
                // iSubLedger is a literal 0.
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                {
                    bSLEnabled = true;
                    //SubLedger LC table
                    SLQry = SLQry + " LEFT JOIN tCore_Data_Tags_" + iYearId.ToString() + " subledgertag ON (subledgertag.iBodyId = d.iBodyId)";
                    SLQry = SLQry + " LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag" + 50.ToString() + " ";
                }
                // A leading comma would break the SELECT list, because Columns is appended
                // straight after "iSubLedger,".
                Columns = Columns.Substring(0, 1) == "," ? Columns.Remove(0, 1) : Columns;

                //placeofsupply
                string strPOSColumnQry = "SELECT 1 as POS FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%PlaceofSupply%' and  TABLE_NAME = 'tCore_HeaderData" + iVType + "_" + iYearId + "'";
                // dsPOSColumn is null when the schema query fails, which skips the whole line
                // query.
                DataSet dsPOSColumn = objBLreg.GetData(strPOSColumnQry, ref error, iCompId);

                string strQur = string.Empty;
                // dsData stays null when the schema check fails, which leads to the "values are
                // not available" branch below.
                DataSet dsData = null;
                // GetData can return null. The query only runs when the schema check itself
                // succeeded.
                if (dsPOSColumn != null)
                {
                    //PlaceofSupply

                    strQry = new StringBuilder();
                    bool bHasPOSColumn = false;
                    // An empty result only writes a log line; the query goes on with a literal 0
                    // place of supply for every line.
                    if (dsPOSColumn.Tables[0].Rows.Count > 0)
                    {
                        bHasPOSColumn = true;
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " " + "[ClsTriggersW] GetBillwiseAdjVoucherData" + " : " + "Place of Supply filed is not defined in adjustment voucher.");
                    }
                    // ABS makes the line amount positive whichever side it was posted on. Row 0's
                    // InvoiceValue is later replaced by the computed total; the other rows keep
                    // this value.
                    strQry.AppendFormat("select" +
                    " d.iBookNo," +
                    "h.sVoucherNo," +
                    "ti.iProduct," +
                    "h.iDate," +
                    "ABS(d.mAmount2) InvoiceValue," +
                    "ua.BusinessTypes,");
                    // The header field is read only when the column exists, so voucher types
                    // without it still run and report 0.
                    if (bHasPOSColumn)
                    {
                        // ISNULL gives 0 when the voucher has no header-data row, since THD is
                        // left-joined.
                        strQry.AppendFormat("ISNULL(THD.PlaceofSupply, 0) PlaceofSupply,");
                    }
                    else
                    {
                        strQry.AppendFormat("0 PlaceofSupply,");
                    }
                    if (bSLEnabled)
                    {
                        // 0 when the line has no tag row or no matching sub-ledger.
                        strQry.AppendFormat("ISNULL(subledger.iMasterId, 0) iSubLedger,");
                    }
                    else
                    {
                        strQry.AppendFormat("0 iSubLedger,");
                    }
                    // Columns is appended whole and ends in CessAmount without a comma, so FROM
                    // follows it directly.
                    strQry.AppendFormat("{0}", Columns);
                    // The TBD and TFT aliases here must match the names produced by the Replace
                    // calls on the mapped columns. TFT is left-joined, so a voucher with no footer
                    // row still returns its lines.
                    strQry.AppendFormat(" FROM tCore_Header_{0} h", iYearId);
                    // Every line of each header joins in; the WHERE clause below narrows the
                    // result to one voucher number and type.
                    strQry.AppendFormat(" JOIN tCore_Data_{0} d on h.iHeaderId = d.iHeaderId", iYearId);
                    // The inner joins to the body screen data and to tCore_Indta drop any line
                    // that has no row in either.
                    strQry.AppendFormat(" JOIN tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId", iYearId);
                    strQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId", iYearId);
                    // The account is left-joined, so a line whose book has no account row is kept,
                    // with BusinessTypes null and iTreeId taken as 0.
                    strQry.AppendFormat(" LEFT JOIN vmCore_Account ua on ua.iMasterId = d.iBookNo");
                    // tCore_Indta supplies iProduct for each line.
                    strQry.AppendFormat(" JOIN tCore_Indta_{0} ti on ti.iBodyId = d.iBodyId", iYearId);
                    // mCurrency is left-joined, so lines without an FX row still come back, with
                    // fExchangeRate NULL.
                    strQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = d.iBodyId", iYearId);
                    if (bHasPOSColumn)
                    {
                        // THD is joined only when the column check passed, so the statement names
                        // it only when it exists.
                        strQry.AppendFormat(" LEFT JOIN tCore_HeaderData{1}_{0} THD on THD.iHeaderId= h.iHeaderId", iYearId, iVType);
                    }
                    if (bSLEnabled)
                    {
                        strQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = d.iBodyId)", iYearId);
                        strQry.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                    }
                    // sVNo is put into the SQL text with quotes doubled, and null becomes an empty
                    // voucher number. Only authorised lines of non-suspended headers are read.
                    strQry.AppendFormat(" where iVoucherType = {0} and sVoucherNo = '{1}' and h.bSuspended=0 and d.iAuthStatus=1", iVType, (sVNo ?? "").Replace("'", "''"));

                    // The sub-ledger filter is added only together with the joins, since subledger
                    // is unknown otherwise.
                    if (bSLEnabled)
                    {
                        // A line whose sub-ledger has a nonzero iTreeId is dropped; a line with no
                        // sub-ledger passes through ISNULL as 0.
                        strQry.AppendFormat(" AND (ISNULL(subledger.iTreeId, 0) = 0)");
                    }
                    // Rows are kept only when the account's iTreeId is 0 or has no account row.
                    // With a sub-ledger, the same rule applies to it.
                    strQry.AppendFormat(" AND (ISNULL(ua.iTreeId, 0) = 0)");
                    // Grouping by d.iBodyId gives one row per body line; the other keys are values
                    // of that line or its header, so they do not split it further.
                    strQry.Append(" GROUP BY d.iBodyId, d.iBookNo, h.sVoucherNo, ti.iProduct, h.iDate, d.mAmount2, ua.BusinessTypes");
                    if (bHasPOSColumn)
                    {
                        // The selected THD.PlaceofSupply must be grouped, so it is added under the
                        // same condition.
                        strQry.Append(", THD.PlaceofSupply");
                    }
                    if (bSLEnabled)
                    {
                        // Likewise subledger.iMasterId is grouped only when it is selected.
                        strQry.Append(", subledger.iMasterId");
                    }
                    // additionColumns starts with a comma, so it continues the GROUP BY list
                    // directly.
                    strQry.Append(additionColumns);
                    // Ordering by iBodyId fixes which line is row 0. That row receives the voucher
                    // total below.
                    strQry.AppendFormat(" ORDER BY d.iBodyId");
                    strQur = strQry.ToString();

                    // strBDate receives GetData's message for this statement.
                    dsData = objBLreg.GetData(strQur, ref strBDate, iCompId);

                }

                if (dsData != null)
                {
                    // taxAmount runs across all rows. It becomes the voucher total, not a per-line
                    // value.
                    decimal taxAmount = 0;
                    // Each row becomes one entry; lines with no tax are not skipped, so they still
                    // appear.
                    for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                    {
                        ClsNotesTaxRates oNotesTaxRates = new ClsNotesTaxRates();
                        // iPOS, iBusinessTypes and dtInvoiceDate are declared outside the loop. A
                        // row with an empty value or a zero date keeps the previous row's value.
                        if (Convert.ToString(dsData.Tables[0].Rows[i]["PlaceofSupply"]) != "")
                        {
                            // The place of supply must convert to int, so "29" gives state code
                            // 29; a non-numeric value throws and ends in the catch.
                            iPOS = Convert.ToInt32(dsData.Tables[0].Rows[i]["PlaceofSupply"]);
                        }

                        if (Convert.ToString(dsData.Tables[0].Rows[i]["BusinessTypes"]) != "")
                        {
                            // BusinessTypes comes through the left-joined account, so a line
                            // without an account row carries the previous row's value, or 0 on the
                            // first row.
                            iBusinessTypes = Convert.ToInt32(dsData.Tables[0].Rows[i]["BusinessTypes"]);
                        }

                        // iDate must hold a value; Convert.ToInt32 throws on DBNull.
                        int iDate = Convert.ToInt32(dsData.Tables[0].Rows[i]["iDate"]);

                        if (iDate != 0)
                        {
                            // iDate is the stored integer date. objBLDate turns it into a Date,
                            // which is then shown as dd/MM/yyyy.
                            Date ToDt = objBLDate.IntToDate(iDate);
                            dtInvoiceDate = ToDt.ToString("dd/MM/yyyy");
                        }

                        oNotesTaxRates.sInvioceNo = Convert.ToString(dsData.Tables[0].Rows[i]["sVoucherNo"]);
                        oNotesTaxRates.sInvoiceDate = dtInvoiceDate;
                        // This is the line's ABS(mAmount2); only row 0's value is overwritten
                        // after the loop.
                        oNotesTaxRates.dInvoiceValue = Convert.ToDecimal(dsData.Tables[0].Rows[i]["InvoiceValue"]);
                        oNotesTaxRates.iStateCode = iPOS;
                        oNotesTaxRates.iBusinessTypes = iBusinessTypes;

                        // The Contains checks let a missing column read as zero instead of
                        // throwing. A DBNull in a present column still throws in Convert.
                        oNotesTaxRates.CGST = dsData.Tables[0].Columns.Contains("CGST") ? Convert.ToDecimal(dsData.Tables[0].Rows[i]["CGST"]) : 0;
                        oNotesTaxRates.SGST = dsData.Tables[0].Columns.Contains("SGST") ? Convert.ToDecimal(dsData.Tables[0].Rows[i]["SGST"]) : 0;
                        oNotesTaxRates.IGST = dsData.Tables[0].Columns.Contains("IGST") ? Convert.ToDecimal(dsData.Tables[0].Rows[i]["IGST"]) : 0;
                        oNotesTaxRates.Cess = dsData.Tables[0].Columns.Contains("Cess") ? Convert.ToDecimal(dsData.Tables[0].Rows[i]["Cess"]) : 0;
                        // These ids come from inner-joined or ISNULL-wrapped columns, so each has
                        // a value on every row.
                        oNotesTaxRates.iBook = dsData.Tables[0].Columns.Contains("iBookNo") ? Convert.ToInt32(dsData.Tables[0].Rows[i]["iBookNo"]) : 0;
                        oNotesTaxRates.iSubLedger = dsData.Tables[0].Columns.Contains("iSubLedger") ? Convert.ToInt32(dsData.Tables[0].Rows[i]["iSubLedger"]) : 0;
                        oNotesTaxRates.iProduct = dsData.Tables[0].Columns.Contains("iProduct") ? Convert.ToInt32(dsData.Tables[0].Rows[i]["iProduct"]) : 0;

                        if (dsData.Tables[0].Columns.Contains("CGSTAmount"))
                        {
                            // Convert.ToString and Decimal.Parse both use the current culture, so
                            // the decimal separator written is the one parsed.
                            string CGSTAmount = Convert.ToString(dsData.Tables[0].Rows[i]["CGSTAmount"]);
                            if (!string.IsNullOrWhiteSpace(CGSTAmount))
                            {
                                // NumberStyles.Any accepts signs, separators and currency symbols
                                // in the text form of the decimal.
                                taxAmount += Decimal.Parse(CGSTAmount, NumberStyles.Any);
                            }
                        }
                        // Every line adds all three tax amounts; in a CGST+SGST voucher the IGST
                        // amount is a literal 0 and adds nothing.
                        if (dsData.Tables[0].Columns.Contains("SGSTAmount"))
                        {
                            string SGSTAmount = Convert.ToString(dsData.Tables[0].Rows[i]["SGSTAmount"]);
                            if (!string.IsNullOrWhiteSpace(SGSTAmount))
                            {
                                taxAmount += Decimal.Parse(SGSTAmount, NumberStyles.Any);
                            }
                        }
                        // In the converted branch this amount is already multiplied by the
                        // exchange rate, so the total stays in one currency.
                        if (dsData.Tables[0].Columns.Contains("IGSTAmount"))
                        {
                            string IGSTAmount = Convert.ToString(dsData.Tables[0].Rows[i]["IGSTAmount"]);
                            if (!string.IsNullOrWhiteSpace(IGSTAmount))
                            {
                                taxAmount += Decimal.Parse(IGSTAmount, NumberStyles.Any);
                            }
                        }
                        // CessAmount is the summed cess amounts; the Cess rate read above is not
                        // added.
                        if (dsData.Tables[0].Columns.Contains("CessAmount"))
                        {
                            string CessAmount = Convert.ToString(dsData.Tables[0].Rows[i]["CessAmount"]);
                            if (!string.IsNullOrWhiteSpace(CessAmount))
                            {
                                taxAmount += Decimal.Parse(CessAmount, NumberStyles.Any);
                            }
                        }
                        if (dsData.Tables[0].Columns.Contains("TaxableValue"))
                        {
                            // Together with the tax amounts above, a line of 1000 taxable and 90 +
                            // 90 tax adds 1180 to the total.
                            string TaxableValue = Convert.ToString(dsData.Tables[0].Rows[i]["TaxableValue"]);
                            if (!string.IsNullOrWhiteSpace(TaxableValue))
                            {
                                // The line's taxable value is added to the same running total as
                                // the tax amounts. Together they make up the gross figure.
                                taxAmount += Decimal.Parse(TaxableValue, NumberStyles.Any);
                            }
                        }

                        // The footer flag is stored per row. The totals step below reads it from
                        // row 0 only.
                        if (dsData.Tables[0].Columns.Contains("bFooterRoundOff"))
                        {
                            // The query always emits this flag as the literal 0 or 1, so the
                            // conversion has a value on every row.
                            oNotesTaxRates.bFooterRoundOff = Convert.ToInt32(dsData.Tables[0].Rows[i]["bFooterRoundOff"]);
                            if (dsData.Tables[0].Columns.Contains("RoundOff"))
                            {
                                // The query emits RoundOff together with its flag, so every row
                                // gets a value here.
                                hRoundOff = Convert.ToString(dsData.Tables[0].Rows[i]["RoundOff"]);
                                if (!string.IsNullOrWhiteSpace(hRoundOff))
                                {
                                    oNotesTaxRates.RoundOff = Decimal.Parse(hRoundOff, NumberStyles.Any);
                                }
                            }
                        }
                        if (dsData.Tables[0].Columns.Contains("bFooterOthChg"))
                        {
                            oNotesTaxRates.bFooterOthChg = Convert.ToInt32(dsData.Tables[0].Rows[i]["bFooterOthChg"]);
                            if (dsData.Tables[0].Columns.Contains("OtherCharges"))
                            {
                                // An iHBSFM 3 charge is each line's own amount; an iHBSFM 4 charge
                                // is the footer value repeated, and the flag stored beside it
                                // tells them apart.
                                hOtherCharges = Convert.ToString(dsData.Tables[0].Rows[i]["OtherCharges"]);
                                if (!string.IsNullOrWhiteSpace(hOtherCharges))
                                {
                                    oNotesTaxRates.OtherCharges = Decimal.Parse(hOtherCharges, NumberStyles.Any);
                                }
                            }
                        }
                        if (dsData.Tables[0].Columns.Contains("bFooterDiscount"))
                        {
                            // Discount is read on every row, but only row 0's value is used, and
                            // only when this flag is 1.
                            oNotesTaxRates.bFooterDiscount = Convert.ToInt32(dsData.Tables[0].Rows[i]["bFooterDiscount"]);
                            if (dsData.Tables[0].Columns.Contains("Discount"))
                            {
                                hDiscount = Convert.ToString(dsData.Tables[0].Rows[i]["Discount"]);
                                if (!string.IsNullOrWhiteSpace(hDiscount))
                                {
                                    oNotesTaxRates.Discount = Decimal.Parse(hDiscount, NumberStyles.Any);
                                }
                            }
                        }

                        // Entries are added in iBodyId order, matching the query's ORDER BY.
                        lstview.Add(oNotesTaxRates);
                    }
                    // The TFT join repeats footer values on every line. Footer round-off and
                    // charges are therefore added once from row 0, and line-level ones are summed.
                    // For example, two lines of 1000 taxable plus 90 CGST plus 90 SGST each, with
                    // a footer round-off of 0.40, give 2360 + 0.40 = 2360.40.
                    if (lstview.Count > 0)
                    {
                        if (lstview[0].bFooterRoundOff == 1)
                        {
                            // A footer round-off of -0.40 on a 2360.40 subtotal gives 2360.00.
                            taxAmount += lstview[0].RoundOff;
                        }
                        else
                        {
                            // Without the footer flag the query emitted RoundOff 0 on every row,
                            // so this sum is 0.
                            taxAmount += lstview.Sum(x => x.RoundOff);
                        }
                        if (lstview[0].bFooterOthChg == 1)
                        {
                            // A footer charge of 50 repeated on three lines is added once: 50, not
                            // 150.
                            taxAmount += lstview[0].OtherCharges;
                        }
                        else
                        {
                            // Line-level charges are summed, so 10 and 15 on two lines add 25.
                            taxAmount += lstview.Sum(x => x.OtherCharges);
                        }
                        if (lstview[0].bFooterDiscount == 1)
                        {
                            // Abs is taken first, so the footer discount always lowers the total
                            // whatever sign it is stored with.
                            taxAmount -= Math.Abs(lstview[0].Discount);
                        }
                        // This overwrites row 0's ABS(mAmount2) invoice value with the computed
                        // voucher total. The other rows keep their own line value.
                        lstview[0].dInvoiceValue = taxAmount;
                    }
                }
                else
                {
                    // A null result means the query or the schema check failed. strBDate holds the
                    // error text from GetData and is logged.
                    sErrMsg = "Adjustment voucher values are not available.";
                    // The text logged is GetData's message for the line query; when the schema
                    // check failed instead, strBDate is still empty.
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " " + "[ClsTriggersW] GetBillwiseAdjVoucherData" + " : " + "GetData - " + strBDate);
                    return lstview;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is logged and its message is returned in sErrMsg, together with
                // whatever rows were already built.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " " + "[ClsTriggersW] GetBillwiseAdjVoucherData" + " : " + ex.Message);
                sErrMsg = ex.Message;
                return lstview;
            }
            // On success sErrMsg is not cleared, so it keeps whatever text the caller passed in.
            return lstview;
        } 
        #endregion


    }
}
