/*
 * Builds the text of one SQL query that returns a summary row per sales invoice for the voucher
 * number sVNO: invoice value, place of supply, GST rates and amounts, taxable value, round-off,
 * other charges, discount and cess. The company's voucher field mapping names the body (TBD) or
 * footer (TFT) screen-data column behind each tax parameter, and those column references are
 * spliced into an inner SELECT that works per body row. Every non-aggregated expression that
 * SELECT uses is also collected so it can be appended to the inner GROUP BY. An outer SELECT then
 * groups the inner rows per invoice and sums the values. bReportTransCurrency decides whether
 * amounts are multiplied by the row's exchange rate, a schema lookup decides whether place of
 * supply is read from a header-data table, and iVtype -1 produces a variant with all tax columns
 * set to zero. The method only returns the text, and failures come back through strError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.SqlClient;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Transactions.DataStructs;
using System.Web.UI;
using ClosedXML.Excel;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Security.Policy;
using Focus.GSTN.API;
using System.Net.Http;

namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {

        #region %% Sales Invoices - Upload Support %%


        /// <summary>
        /// Returns the SQL text without running it. iVtype selects the voucher type whose tax
        /// mapping is used, or -1 for any voucher type with zero tax columns. sBType optionally
        /// limits the GST section names. iBookNo and iSubLedger are only applied as filters in the
        /// -1 path. lstScreenFlds is only checked for being non-empty, and it decides whether real
        /// sums or zero tax columns reach the outer SELECT. On an exception the message is logged
        /// and written to strError, and the text built up to that point is returned.
        /// </summary>
        public string GetDetailsByVTForSIQuery(int iCompanyId, int iYearId, int iVtype, string sVNO, List<GSTFieldsMapping> lstScreenFlds, string sBType, int iBookNo, int iSubLedger, bool bReportTransCurrency, ref string strError)
        {
            List<ClsReturnsTax> lstReturnsTax = new List<ClsReturnsTax>();
            ClsReturnsTax objReturnsTax = new ClsReturnsTax();
            // sbQuery is used twice: first it collects the tax-column fragment of the inner
            // SELECT, then it is cleared and reused for the full query that the method returns.
            StringBuilder sbQuery = new StringBuilder();

            try
            {
                // sbLedgerDetails is spliced into the inner SELECT list as "{0} ": in the
                // typed-voucher branches it takes the tax columns built below.
                StringBuilder sbLedgerDetails = new StringBuilder();
                // Each of these holds an aliased column reference such as TBD.someColumn, built
                // from the mapping below. An empty value means the parameter is not mapped, and
                // every later branch decides on that basis through IsNullOrEmpty.
                string sCrateField = string.Empty, sCamountField = string.Empty, sSrateField = string.Empty, sSamtField = string.Empty, sIrateField = string.Empty,
                        sIamtField = string.Empty, sCSrateField = string.Empty, sCSamtField = string.Empty, sTxValField = string.Empty, sRoundOffField = string.Empty,
                        sOtherCharges = string.Empty, sDisc = string.Empty, sCess = string.Empty, sStatecess = string.Empty, sStatecessval = string.Empty;

                string sCess2var = string.Empty, ssStatecessvar = string.Empty, ssStatecessval = string.Empty, sStateCess3var = string.Empty, sStatecess3 = string.Empty, ssStatecess1 = string.Empty, ssStatecess2 = string.Empty;
                string sCess2 = string.Empty, sStateCess3 = string.Empty, sStateCess3val = string.Empty;
                bool bEInvVenEnabled = false;
                bool blnCess = false, blnroundOff = false, blnOthChg = false, blnDisc = false, blnStatecess = false;
                // sValField collects every non-aggregated column expression of the inner SELECT as
                // a comma-led list. It is appended to the inner GROUP BY, so SQL Server accepts
                // the per-row expressions that sit next to the SUM(...) used for derived taxable
                // values.
                string sValField = string.Empty;


                bool bSubLedgerEnabled = false;
                // With sub-ledger enabled, each query variant joins the body tags to
                // vmCore_SubLedger, outputs subledger.iMasterId as iSubLedger and adds it to the
                // grouping. Otherwise iSubLedger is the constant 0.
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                {
                    bSubLedgerEnabled = true;
                }

                // Typed-voucher path: the voucher type's own field mapping supplies the tax
                // columns.
                if (iVtype != -1)
                {
                    string sRateField = string.Empty;
                    string sInvValField = string.Empty;

                    string sStateFlg = string.Empty;
                    string sFooterRoundOff = string.Empty;
                    string sFooterOthChg = string.Empty;
                    string sFooterDisc = string.Empty;
                    bool bStateflg = false;
                    string sServAmnt = string.Empty;
                    // sTxVal is passed by ref to GetData with the schema query below; nothing else
                    // in this method reads it.
                    string sTxVal = string.Empty;



                    // These flags become true only when the matching mapping row has iHBSFM 4.
                    // They later emit the bFooter... marker columns and, for discount, decide
                    // whether the discount column is read at all.
                    bool bfooterround = false, bfooterOthChg = false, bfooterDisc = false;
                    string sStateCess = string.Empty, sStateCessVal = string.Empty, sStateCessNonAdvlAmt = string.Empty;


                    // The mapping is fetched with an empty second-level argument. If it is null or
                    // empty, every field string stays empty and the code below falls through to
                    // the branches that emit zero columns.
                    List<GSTFieldsMapping> lstFlds = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVtype, "", iYearId, ref strError);
                    if (lstFlds != null && lstFlds.Count > 0)
                    {
                        List<string> indtaflds = new List<string> { "crt", "camt", "srt", "samt", "irt", "iamt", "csrt", "csamt", "txval", "roundoff","OtherCharges","Discount","CesNonAdVal", "StateCes", "StateCesNonAdvlAmt" };
                        // Keeps only the mapping rows whose parameter name is one of the fifteen
                        // tax, charge and cess names listed above.
                        lstFlds = lstFlds.Where(y => indtaflds.Any(x => x == y.sParameterName)).ToList();

                        // Trims the surviving names so the exact-match filters below compare bare
                        // names.
                        lstFlds.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                        List<GSTFieldsMapping> lstIGTCrSrt = lstFlds.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                        List<GSTFieldsMapping> lstIgIrt = lstFlds.Where(x => x.sParameterName == "irt").ToList();
                        List<GSTFieldsMapping> lstIgCSrt = lstFlds.Where(x => x.sParameterName == "csrt").ToList();
                        List<GSTFieldsMapping> lstIgtxval = lstFlds.Where(x => x.sParameterName == "txval").ToList();
                        List<GSTFieldsMapping> lstroundoff = lstFlds.Where(x => x.sParameterName == "roundoff").ToList();
                        List<GSTFieldsMapping> lstOtherchg = lstFlds.Where(x => x.sParameterName == "OtherCharges").ToList();
                        List<GSTFieldsMapping> lstDisc = lstFlds.Where(x => x.sParameterName == "Discount").ToList();
                        List<GSTFieldsMapping> lstCesNonAdVal = lstFlds.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                        List<GSTFieldsMapping> lstStateCess = lstFlds.Where(x => x.sParameterName == "StateCes").ToList();
                        List<GSTFieldsMapping> lstStateCessAmt = lstFlds.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                        // crt and srt share one list. Inside this block the code takes element [0]
                        // of each name that is present; a name missing from the list leaves its
                        // field empty.
                        if (lstIGTCrSrt.Count > 0)
                        {

                            if (lstIGTCrSrt.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstIGTCrSrt.ToList().Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                            {
                                // The reference is table name + year + "." + column. For example,
                                // sTableName "tCore_IndtaBodyScreenData_", year 3 and column "c1"
                                // give "tCore_IndtaBodyScreenData_3.c1".
                                sCrateField = lstIGTCrSrt.ToList().Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + lstIGTCrSrt.ToList().Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                                // Swaps the year-suffixed table name for the alias used in the
                                // FROM clause, so "tCore_IndtaBodyScreenData_3.c1" becomes
                                // "TBD.c1", and the footer table becomes TFT. A table name that
                                // matches neither prefix is left unaliased, and the query can then
                                // only resolve it if that name is joined.
                                sCrateField = sCrateField.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                            if (lstIGTCrSrt.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstIGTCrSrt.ToList().Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                            {
                                sSrateField = lstIGTCrSrt.ToList().Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + lstIGTCrSrt.ToList().Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                                sSrateField = sSrateField.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                        }
                        if (lstIgIrt.Count > 0)
                        {

                            // Only element [0] of the irt rows is used. An empty column name
                            // leaves sIrateField empty, as if irt were not mapped.
                            if (!string.IsNullOrEmpty(lstIgIrt.ToList().Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                            {
                                sIrateField = lstIgIrt.ToList().Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + lstIgIrt.ToList().Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                                sIrateField = sIrateField.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                        }
                        if (lstIgCSrt.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstIgCSrt.ToList().Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                            {
                                // csrt is the cess column. Later its rate and its Val counterpart
                                // are grouped, and the Val counterpart is one of the terms added
                                // into Cess.
                                sCSrateField = lstIgCSrt.ToList().Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + lstIgCSrt.ToList().Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                                sCSrateField = sCSrateField.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                        }
                        if (lstIgtxval.Count > 0)
                        {


                            if (!string.IsNullOrEmpty(lstIgtxval.ToList().Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                            {
                                // A mapped txval changes the column set below: TaxableValue is
                                // read straight from its Val counterpart instead of being derived
                                // from rate and tax amount, and InvValue adds it to the tax
                                // amounts.
                                sTxValField = lstIgtxval.ToList().Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + lstIgtxval.ToList().Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                                sTxValField = sTxValField.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                            }
                        }

                        if (lstroundoff.Count > 0)
                        {

                            // Round-off is only taken when iHBSFM is 3 or 4. Any other value
                            // leaves the field empty and the flag false, so RoundOff is emitted as
                            // 0.
                            if (lstroundoff.ToList().Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstroundoff.ToList().Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstroundoff.ToList().Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                                {
                                    sRoundOffField = lstroundoff.ToList().Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." + lstroundoff.ToList().Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                                    sRoundOffField = sRoundOffField.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                                }
                                // iHBSFM 4 marks round-off as a footer value. The SELECT below
                                // reads RoundOff only when this flag is set, so a value-3 mapping
                                // still yields RoundOff 0.
                                if (lstroundoff.ToList().Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                                {
                                    bfooterround = true;
                                }
                            }
                        }

                        if (lstOtherchg.Count > 0)
                        {

                            // Other charges follow the same 3-or-4 rule, but the column is emitted
                            // whenever it is mapped. Value 4 only sets the bFooterOthChg marker,
                            // which controls summing in the outer SELECT.
                            if (lstOtherchg.ToList().Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstOtherchg.ToList().Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstOtherchg.ToList().Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                                {
                                    sOtherCharges = lstOtherchg.ToList().Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + "." + lstOtherchg.ToList().Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                                    sOtherCharges = sOtherCharges.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                                }
                                if (lstOtherchg.ToList().Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                                {
                                    bfooterOthChg = true;
                                }
                            }
                        }

                        if (lstDisc.Count > 0)
                        {

                            // The discount uses the same 3-or-4 rule. The column is later read
                            // only when it is both mapped and flagged as footer (4), so a value-3
                            // discount always comes out as 0.
                            if (lstDisc.ToList().Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstDisc.ToList().Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstDisc.ToList().Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                                {
                                    sDisc = lstDisc.ToList().Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + "." + lstDisc.ToList().Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                                    sDisc = sDisc.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                                }
                                if (lstDisc.ToList().Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                                {
                                    bfooterDisc = true;
                                }
                            }
                        }

                        if (lstCesNonAdVal.Count > 0)
                        {

                            // The non-ad-valorem cess column, taken under the same 3-or-4 rule.
                            // Its Val counterpart becomes one of the Cess terms.
                            if (lstCesNonAdVal.ToList().Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstCesNonAdVal.ToList().Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstCesNonAdVal.ToList().Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                                {
                                    sCess = lstCesNonAdVal.ToList().Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." + lstCesNonAdVal.ToList().Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                                    sCess = sCess.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                                }
                                if (lstCesNonAdVal.ToList().Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                                {
                                    blnCess = true;
                                }
                            }
                        }

                        if (lstStateCess.Count > 0)
                        {

                            // State cess, under the same 3-or-4 rule. Both its rate and its Val
                            // counterpart are grouped, and the Val counterpart is summed into
                            // Cess.
                            if (lstStateCess.ToList().Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstStateCess.ToList().Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstStateCess.ToList().Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                                {
                                    sStatecess = lstStateCess.ToList().Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." + lstStateCess.ToList().Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                                    sStatecess = sStatecess.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                                }
                                if (lstStateCess.ToList().Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                                {
                                    blnStatecess = true;
                                }
                            }
                        }

                        if (lstStateCessAmt.Count > 0)
                        {

                            // The state cess amount column. Like StateCes, value 4 sets
                            // blnStatecess, so either of the two mappings can set that flag.
                            if (lstStateCessAmt.ToList().Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstStateCessAmt.ToList().Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstStateCessAmt.ToList().Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                                {
                                    sStatecessval = lstStateCessAmt.ToList().Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." + lstStateCessAmt.ToList().Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                                    sStatecessval = sStatecessval.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
                                }
                                if (lstStateCessAmt.ToList().Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                                {
                                    blnStatecess = true;
                                }
                            }
                        }
                    }

                    // Report-currency mode: amounts are taken as stored. The else branch
                    // multiplies each amount by the row's exchange rate, and the rates themselves
                    // are never scaled in either branch.
                    if (bReportTransCurrency)
                    {
                        // Branch order matters: all three rates mapped, then IGST alone, then CGST
                        // and SGST together, then nothing usable. A mapping with only one of CGST
                        // or SGST and no IGST lands in the last branch and gets zero tax columns.
                        if (!string.IsNullOrEmpty(sCrateField) && !string.IsNullOrEmpty(sSrateField) && !string.IsNullOrEmpty(sIrateField))
                        {
                            // Each rate column has a matching amount column whose name differs
                            // only by "Input" becoming "Val". For example, TBD.xInput gives the
                            // amount column TBD.xVal. Every Replace("Input", "Val") in this method
                            // relies on that naming.
                            sbQuery.AppendFormat("CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IGST,"
                                                + "CAST(ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,"
                                                + "CAST(ISNULL(" + sCrateField + ",0) as decimal(20,2)) CGST,"
                                                + "CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,"
                                                + "CAST(ISNULL(" + sSrateField + ",0) as decimal(20,2)) SGST,"
                                                + "CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            // Rate is IGST when IGST is above zero, otherwise CGST + SGST. For
                            // example, IGST 0 with CGST 9 and SGST 9 gives Rate 18.000.
                            sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCrateField + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSrateField + ",0) as decimal(10,3))) END as Rate,");
                            // ValidRate is 1 only when the effective rate, after casting, equals
                            // one of the fixed values in the IN list. For example, 9 + 9 = 18.00
                            // gives 1, while 9 + 8 = 17.00 gives 0.
                            sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCrateField + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSrateField + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTxValField))
                            {
                                // Without txval, the taxable value is derived as 100 / SUM(rate) *
                                // SUM(tax amount). For example, rate 18 and tax 180 give 100 / 18
                                // * 180 = 1000.00. NULLIF turns a zero sum into NULL and ISNULL
                                // maps the result to 0, so a zero rate does not divide by zero.
                                sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // When all three rates are zero, InvValue is -mAmount2, so a row
                                // amount of -500 gives 500. Otherwise it is the tax amounts plus
                                // the derived taxable value, so CGST 90 + SGST 90 on rates 9 + 9
                                // gives 90 + 90 + 1000 = 1180.
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIrateField + ",0) + ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast( SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, InvValue is the tax amount plus txval's Val
                                // column, with no derivation. A row with all rates zero still
                                // falls back to -mAmount2.
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIrateField + ",0) + ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            // All six rate and amount expressions are used unaggregated above, so
                            // they are queued for the inner GROUP BY.
                            sValField = sValField + ",ISNULL(" + sIrateField + ",0),ISNULL(" + sCrateField + ",0),ISNULL(" + sSrateField + ",0),ISNULL(" + sIrateField.Replace("Input", "Val") + ",0),ISNULL(" + sCrateField.Replace("Input", "Val") + ",0),ISNULL(" + sSrateField.Replace("Input", "Val") + ",0)";

                        }
                        else if (!string.IsNullOrEmpty(sIrateField))
                        {
                            // IGST-only mapping: the CGST and SGST columns are literal zeros, so
                            // the outer sums stay well-formed.
                            sbQuery.AppendFormat("CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IGST,"
                                               + "CAST(ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) CGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) SGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQuery.AppendFormat("CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) Rate,");
                            sbQuery.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTxValField))
                            {
                                // The same 100 / rate * amount derivation as above, using IGST
                                // alone. For example, 12% with tax 60 gives 500.00.
                                sbQuery.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                // A zero IGST rate falls back to -mAmount2. Otherwise InvValue is
                                // the IGST amount plus the derived taxable value, so 60 + 500 =
                                // 560 in the example above.
                                sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            // Only the two IGST expressions are queued for grouping here, because
                            // no CGST or SGST column is referenced.
                            sValField = sValField + ",ISNULL(" + sIrateField + ",0),ISNULL(" + sIrateField.Replace("Input", "Val") + ",0)";


                        }
                        else if (!string.IsNullOrEmpty(sCrateField) && !string.IsNullOrEmpty(sSrateField))
                        {
                            // CGST and SGST without IGST: the IGST columns are literal zeros.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,"
                                               + "CAST(ISNULL(" + sCrateField + ",0) as decimal(20,2)) CGST,"
                                               + "CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,"
                                               + "CAST(ISNULL(" + sSrateField + ",0) as decimal(20,2)) SGST,"
                                               + "CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            // Rate is the plain sum of the two rates cast to three decimals, for
                            // example 2.5 + 2.5 = 5.000.
                            sbQuery.AppendFormat("CAST(ISNULL(" + sCrateField + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSrateField + ",0) as decimal(10,3)) Rate,");
                            sbQuery.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sCrateField + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSrateField + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTxValField))
                            {
                                // The taxable value is derived from the combined CGST and SGST
                                // sums. For example, rates 9 + 9 with amounts 45 + 45 give 100 /
                                // 18 * 90 = 500.00.
                                sbQuery.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                // A zero combined rate falls back to -mAmount2. Otherwise InvValue
                                // is CGST amount + SGST amount + the derived taxable value, so 45
                                // + 45 + 500 = 590 in the example above.
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            // The four CGST and SGST rate and amount expressions are queued for
                            // the inner GROUP BY.
                            sValField = sValField + ",ISNULL(" + sCrateField + ",0),ISNULL(" + sSrateField + ",0),ISNULL(" + sCrateField.Replace("Input", "Val") + ",0),ISNULL(" + sSrateField.Replace("Input", "Val") + ",0)";

                        }
                        else
                        {
                            // Nothing usable is mapped, so every tax column is a literal zero. The
                            // column order differs from the other branches, but the outer SELECT
                            // reads these columns by name.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) CGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) SGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            // ValidRate is 0 and InvValue is 0 here. A TaxableValue column is
                            // still added below, because the derived forms above were not emitted.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }
                        // Exactly one TaxableValue column must be emitted. A mapped txval always
                        // supplies it here. The derived form above is used only when txval is
                        // empty, and the zero form when neither IGST nor both CGST and SGST are
                        // mapped.
                        if (!string.IsNullOrEmpty(sTxValField))
                        {
                            // txval's Val column is taken as the taxable value as stored, and
                            // queued for grouping.
                            sbQuery.AppendFormat("CAST(ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sValField = sValField + ",ISNULL(" + sTxValField.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sIrateField) && (string.IsNullOrEmpty(sCrateField) || string.IsNullOrEmpty(sSrateField)))
                        {
                            // The zero form fires under exactly the condition in which no branch
                            // above emitted a derived TaxableValue, so the inner SELECT never
                            // lacks that column or has it twice.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        // RoundOff is read only for a footer mapping. bFooterRoundOff is emitted
                        // as 1 even when the column name is empty and RoundOff falls back to 0.
                        if (bfooterround)
                        {
                            if (!string.IsNullOrEmpty(sRoundOffField))
                            {
                                // A footer round-off repeats on every body row, because TFT joins
                                // by header. The outer SELECT groups on RoundOff instead of
                                // summing it, so it counts once per invoice.
                                sbQuery.AppendFormat("CAST(ISNULL(" + sRoundOffField.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sValField = sValField + ",ISNULL(" + sRoundOffField.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQuery.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbQuery.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            // A non-footer or unmapped round-off is always emitted as 0 with
                            // marker 0, so the outer column list stays the same in every case.
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbQuery.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherCharges))
                        {
                            // Other charges are read whenever they are mapped, whether body or
                            // footer. bFooterOthChg below tells the outer SELECT whether to sum
                            // them.
                            sbQuery.AppendFormat("CAST(ISNULL(" + sOtherCharges.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            sValField = sValField + ",ISNULL(" + sOtherCharges.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        // The marker feeds the outer CASE: 0 means sum per invoice, 1 means take
                        // the footer value once.
                        if (bfooterOthChg)
                        {
                            sbQuery.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQuery.Append("0 bFooterOthChg,");
                        }

                        // The discount needs both a mapped column and the footer flag. Any other
                        // combination emits 0, while the marker below still reflects the flag
                        // alone.
                        if (!string.IsNullOrWhiteSpace(sDisc) && bfooterDisc)
                        {
                            sbQuery.AppendFormat("CAST(ISNULL(" + sDisc.Replace("Input", "Val") + ",0) as decimal(20,2)) Discount,");
                            sValField = sValField + ",ISNULL(" + sDisc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bfooterDisc)
                        {
                            sbQuery.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQuery.Append("0 bFooterDiscount,");
                        }

                        // The cess amount is the sum of up to four optional parts, and Cess is
                        // built from whichever parts are mapped.
                        List<string> cessParts = new List<string>();

                        if (!string.IsNullOrEmpty(sCSrateField))
                        {
                            cessParts.Add("CAST(ISNULL(" + sCSrateField.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // For csrt both the rate and the Val column are grouped, although only
                            // the Val column is added into Cess.
                            sValField += ",ISNULL(" + sCSrateField + ",0),ISNULL(" + sCSrateField.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCess))
                        {
                            cessParts.Add("CAST(ISNULL(" + sCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sValField += ",ISNULL(" + sCess.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStatecess))
                        {
                            cessParts.Add("CAST(ISNULL(" + sStatecess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // State cess likewise groups both its rate and its Val column and adds
                            // only the Val column.
                            sValField += ",ISNULL(" + sStatecess + ",0),ISNULL(" + sStatecess.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStatecessval))
                        {
                            cessParts.Add("CAST(ISNULL(" + sStatecessval.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sValField += ",ISNULL(" + sStatecessval.Replace("Input", "Val") + ",0)";
                        }

                        if (cessParts.Count > 0)
                        {
                            // Sum all the cess parts
                            string sumExpression = "(" + string.Join(" + ", cessParts) + ")";
                            // For example, with csrt and StateCes mapped the column becomes
                            // (CAST(ISNULL(TBD.aVal, 0) as decimal(20, 2)) + CAST(ISNULL(TBD.bVal,
                            // 0) as decimal(20, 2))) Cess, so 12.50 + 2.00 gives 14.50.
                            sbQuery.AppendFormat("{0} Cess,", sumExpression);
                        }
                        else
                        {
                            // No cess parts are mapped, so Cess is a literal zero and the outer
                            // SUM(Cess) still resolves.
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }

                        // d.mAmount2 appears unaggregated in the InvValue fallback, and the
                        // exchange rate is grouped too. These two always end the list in the
                        // typed-voucher path, so sValField is never empty there.
                        sValField = sValField + ",d.mAmount2,mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Base-currency mode: each amount is multiplied by
                        // ISNULL(mCurrency.fExchangeRate, 1). A body with no FX row, through the
                        // left join, keeps its amount unchanged, while a rate of 2 turns a tax of
                        // 90 into 180.
                        if (!string.IsNullOrEmpty(sCrateField) && !string.IsNullOrEmpty(sSrateField) && !string.IsNullOrEmpty(sIrateField))
                        {
                            sbQuery.AppendFormat("CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IGST,"
                                                + "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,"
                                                + "CAST(ISNULL(" + sCrateField + ",0) as decimal(20,2)) CGST,"
                                                + "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,"
                                                + "CAST(ISNULL(" + sSrateField + ",0) as decimal(20,2)) SGST,"
                                                + "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            // Rates are never converted, so Rate and ValidRate are identical to
                            // the report-currency branch.
                            sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCrateField + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSrateField + ",0) as decimal(10,3))) END as Rate,");
                            sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCrateField + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSrateField + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTxValField))
                            {
                                // Only the amount sums are scaled inside the derivation. For
                                // example, IGST 18 with tax 90 at rate 2 gives 100 / 18 * 180 =
                                // 1000.00.
                                sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // InvValue adds the scaled tax amount to the scaled derived
                                // taxable value. A row with all rates zero still uses -mAmount2
                                // without scaling, so 500 stays 500 whatever the rate.
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIrateField + ",0) + ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) *  SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, both the tax amount and txval are scaled
                                // before they are added, except in the all-rates-zero fallback.
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIrateField + ",0) + ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIrateField + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sValField = sValField + ",ISNULL(" + sIrateField + ",0),ISNULL(" + sCrateField + ",0),ISNULL(" + sSrateField + ",0),ISNULL(" + sIrateField.Replace("Input", "Val") + ",0),ISNULL(" + sCrateField.Replace("Input", "Val") + ",0),ISNULL(" + sSrateField.Replace("Input", "Val") + ",0)";

                        }
                        else if (!string.IsNullOrEmpty(sIrateField))
                        {
                            // IGST-only variant of the scaled columns. CGST and SGST are literal
                            // zeros.
                            sbQuery.AppendFormat("CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IGST,"
                                               + "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) CGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) SGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQuery.AppendFormat("CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) Rate,");
                            sbQuery.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIrateField + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTxValField))
                            {
                                // For example, 12% with tax 60 at exchange rate 2 gives 100 / 12 *
                                // 120 = 1000.00.
                                sbQuery.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQuery.AppendFormat("CASE WHEN (ISNULL(" + sIrateField + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            // The grouped expressions are the unscaled columns. The exchange rate
                            // is grouped separately at the end, which covers the product.
                            sValField = sValField + ",ISNULL(" + sIrateField + ",0),ISNULL(" + sIrateField.Replace("Input", "Val") + ",0)";


                        }
                        else if (!string.IsNullOrEmpty(sCrateField) && !string.IsNullOrEmpty(sSrateField))
                        {
                            // CGST and SGST without IGST, with each amount scaled by the exchange
                            // rate.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,"
                                               + "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,"
                                               + "CAST(ISNULL(" + sCrateField + ",0) as decimal(20,2)) CGST,"
                                               + "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,"
                                               + "CAST(ISNULL(" + sSrateField + ",0) as decimal(20,2)) SGST,"
                                               + "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sbQuery.AppendFormat("CAST(ISNULL(" + sCrateField + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSrateField + ",0) as decimal(10,3)) Rate,");
                            sbQuery.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sCrateField + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSrateField + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTxValField))
                            {
                                // The combined CGST and SGST sums are scaled before the
                                // derivation, following the same pattern as the IGST case.
                                sbQuery.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCrateField + ") as decimal(20, 2)) + cast(SUM(" + sSrateField + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrateField.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrateField.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // In this txval case the CGST, SGST and txval amounts are added as
                                // stored, without the exchange-rate factor used in the other
                                // InvValue expressions of this branch.
                                sbQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCrateField + ",0) + ISNULL(" + sSrateField + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sCrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSrateField.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            sValField = sValField + ",ISNULL(" + sCrateField + ",0),ISNULL(" + sSrateField + ",0),ISNULL(" + sCrateField.Replace("Input", "Val") + ",0),ISNULL(" + sSrateField.Replace("Input", "Val") + ",0)";

                        }
                        else
                        {
                            // Nothing usable is mapped: zero tax columns, as in the
                            // report-currency branch.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,"
                                                + "CAST(ISNULL(0,0) as decimal(20,2)) CGST,"
                                                + "CAST(ISNULL(0,0) as decimal(20,2)) SGST,"
                                                + "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,"
                                                + "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,"
                                                + "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sTxValField))
                        {
                            // txval's Val column is scaled by the exchange rate and becomes
                            // TaxableValue.
                            sbQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxValField.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sValField = sValField + ",ISNULL(" + sTxValField.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sIrateField) && (string.IsNullOrEmpty(sCrateField) || string.IsNullOrEmpty(sSrateField)))
                        {
                            // As in the report-currency branch, the zero TaxableValue appears only
                            // when no derived form was emitted.
                            sbQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        if (bfooterround)
                        {
                            if (!string.IsNullOrEmpty(sRoundOffField))
                            {
                                // The footer round-off is converted with the same exchange-rate
                                // factor as the other amounts.
                                sbQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffField.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sValField = sValField + ",ISNULL(" + sRoundOffField.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQuery.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbQuery.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbQuery.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherCharges))
                        {
                            // Other charges are scaled whether they are body or footer values. The
                            // marker below still drives the outer summing.
                            sbQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherCharges.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            sValField = sValField + ",ISNULL(" + sOtherCharges.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        if (bfooterOthChg)
                        {
                            sbQuery.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQuery.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrWhiteSpace(sDisc) && bfooterDisc)
                        {
                            // The discount is read and scaled only when it is mapped and flagged
                            // as footer.
                            sbQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDisc.Replace("Input", "Val") + ",0) as decimal(20,2)) Discount,");
                            sValField = sValField + ",ISNULL(" + sDisc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bfooterDisc)
                        {
                            sbQuery.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQuery.Append("0 bFooterDiscount,");
                        }

                        // Same cess assembly as above, but each part is scaled by the exchange
                        // rate before the parts are added.
                        List<string> cessPartsFX = new List<string>();

                        if (!string.IsNullOrEmpty(sCSrateField))
                        {
                            cessPartsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCSrateField.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sValField = sValField + ",ISNULL(" + sCSrateField + ",0),ISNULL(" + sCSrateField.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCess))
                        {
                            cessPartsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sValField = sValField + ",ISNULL(" + sCess.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStatecess))
                        {
                            cessPartsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStatecess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sValField = sValField + ",ISNULL(" + sStatecess + ",0),ISNULL(" + sStatecess.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStatecessval))
                        {
                            cessPartsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStatecessval.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sValField = sValField + ",ISNULL(" + sStatecessval.Replace("Input", "Val") + ",0)";
                        }

                        if (cessPartsFX.Count > 0)
                        {
                            // Sum all cess parts
                            string sumExpression = "(" + string.Join(" + ", cessPartsFX) + ")";
                            // For example, cess parts of 10 and 5 at exchange rate 2 give (20.00 +
                            // 10.00) = 30.00.
                            sbQuery.AppendFormat("{0} Cess,", sumExpression);
                        }
                        else
                        {
                            sbQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }

                        // As in the other branch, the row amount and the exchange rate close the
                        // grouping list.
                        sValField = sValField + ",d.mAmount2,mCurrency.fExchangeRate";
                    }

                    // The tax-column fragment, ending with a trailing comma, is moved into
                    // sbLedgerDetails and sbQuery is emptied for the full query. If the schema
                    // check below yields no DataSet, nothing more is appended and the method
                    // returns an empty string.
                    sbLedgerDetails.Append(sbQuery.ToString()); sbQuery.Clear();
                    // Checks whether the voucher type's header-data table has a column whose name
                    // contains PlaceofSupply. That decides whether that table is joined for place
                    // of supply and IGST, or constants are used instead.
                    string sQ = "SELECT 1 as POS FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%PlaceofSupply%' and  TABLE_NAME = 'tCore_HeaderData" + iVtype.ToString() + "_" + iYearId.ToString() + "'";
                    DataSet Config = objBLreg.GetData(sQ, ref sTxVal, iCompanyId);

                    if (Config != null)
                    {
                        // One or more matching column rows means the THD join and the
                        // THD.PlaceofSupply and THD.IsIGST columns are available.
                        if (Config.Tables[0].Rows.Count > 0)
                        {


                            // The outer SELECT collapses the inner per-body rows into one row per
                            // invoice. The invoice-level columns and the footer values are
                            // grouping keys, and invoice value and tax amounts are summed.
                            sbQuery.AppendFormat("Select iBookNo,iSubLedger,sAbbr,sName,iVoucherType,InvoiceNo,iDate,SUM(InvoiceValue) InvoiceValue,PlaceofSupply,IsIGST,SPReturnsType, ");
                            if (lstScreenFlds.Count() == 0)
                            {
                                // With no screen fields supplied, the tax totals are returned as
                                // zero even though the inner SELECT computed them.
                                sbQuery.Append("CAST(0 as decimal(20,2)) IGSTAmount,CAST(0 as decimal(20,2)) CGSTAmount,CAST(0 as decimal(20,2)) SGSTAmount,CAST(0 as decimal(20,2)) Cess,CAST(0 as decimal(20,2)) TaxableValue,RoundOff,bFooterRoundOff,OtherCharges,bFooterOthChg,Discount,bFooterDiscount ");
                            }
                            else
                            {
                                // Other charges are summed only when they are body-level. For
                                // example, three inner rows showing 10 with bFooterOthChg 0 give
                                // 30, while the same rows with marker 1 give 10, because the
                                // footer value repeats on every row.
                                sbQuery.AppendFormat(" SUM(IGSTAmount) IGSTAmount, SUM(CGSTAmount) CGSTAmount, SUM(SGSTAmount) SGSTAmount, SUM(Cess) Cess,SUM(TaxableValue) TaxableValue,RoundOff,bFooterRoundOff,CASE WHEN (bFooterOthChg = 0) THEN SUM(OtherCharges) ELSE OtherCharges END as OtherCharges,bFooterOthChg,Discount,bFooterDiscount ");
                            }
                            sbQuery.AppendFormat(" FROM");
                            sbQuery.AppendFormat("(");
                            // The inner SELECT produces one row per body. InvoiceNo is the voucher
                            // abbreviation, a colon and the voucher number, so abbreviation SI and
                            // number 42 give SI:42.
                            sbQuery.AppendFormat("select d.iBodyId,d.iBookNo,v.sAbbr, v.sName,h.iVoucherType, v.sAbbr + ':' + h.sVoucherNo InvoiceNo,h.iDate, sum(ABS(d.mAmount2)) InvoiceValue, THD.PlaceofSupply,THD.IsIGST,");
                            if (bSubLedgerEnabled) {
                                sbQuery.AppendFormat("subledger.iMasterId iSubLedger,");
                                // The sub-ledger id is unaggregated, so it joins the grouping
                                // list.
                                sValField += ",subledger.iMasterId";
                            } else {
                                sbQuery.AppendFormat("0 iSubLedger,");
                            }
                            // Splices the tax-column fragment built above. Its trailing comma
                            // leads into the SPReturnsType expression.
                            sbQuery.AppendFormat("{0} ", sbLedgerDetails.ToString());
                            // Masks the voucher type to its high byte and maps it to 1 or 2
                            // through the two fixed lists. For example, 3329 & 0xff00 = 3328 gives
                            // 1, and a value in neither list gives NULL.
                            sbQuery.AppendFormat("case When  v.iVoucherType&0xff00 in (3328,7424,5632,6144,6912) then 1 when v.iVoucherType&0xff00 in (7936,8192,2304,2560,1280,768) then 2 END as SPReturnsType");
                            sbQuery.AppendFormat(" from tCore_Header_{0} h ", iYearId);
                            sbQuery.AppendFormat("Inner Join tCore_Data_{0} d on h.iHeaderId = d.iHeaderId ", iYearId);
                            sbQuery.AppendFormat("Inner Join cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType ", iYearId);
                            // This join is an inner join, so only body rows that have screen data
                            // reach the result. The footer join below is a left join, so a missing
                            // footer gives NULLs that the ISNULL wrappers turn into 0.
                            sbQuery.AppendFormat("Inner Join tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId ", iYearId);
                            sbQuery.AppendFormat("left Join tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId ", iYearId);
                            // Joined only in this branch, because the schema check confirmed the
                            // place-of-supply column.
                            sbQuery.AppendFormat("Inner Join tCore_HeaderData{0}_{1} THD on THD.iHeaderId = h.iHeaderId ", iVtype, iYearId);
                            sbQuery.AppendFormat("Inner Join cGST_Sections_{0} s on s.iVoucherType=h.iVoucherType ", iYearId);
                            // A left join, so bodies without an FX row keep NULL for
                            // fExchangeRate, which the ISNULL(..., 1) factors treat as 1.
                            sbQuery.AppendFormat("left Join tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = d.iBodyId ", iYearId);
                            if (bSubLedgerEnabled) {
                                sbQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = d.iBodyId)", iYearId);
                                // The {1} placeholder takes 50, so the join column is
                                // subledgertag.iTag50.
                                sbQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                            }
                            // The voucher number is quoted with its single quotes doubled, and
                            // null becomes an empty string. Only document-type rows with iType 0
                            // and section nature 1 are kept.
                            sbQuery.AppendFormat("where h.sVoucherNo = '{1}' and h.iVoucherType = {0} and d.iType = 0 and s.iNatureOfDocument = 1 ", iVtype, (sVNO ?? string.Empty).Replace("'", "''"));
                            if (!string.IsNullOrEmpty(sBType))
                            {
                                // sBType may hold several section names separated by ','.
                                // QuoteSectionNames escapes each one so the IN list stays
                                // well-formed.
                                sbQuery.AppendFormat(" AND s.sSectionName in ('" + QuoteSectionNames(sBType) + "')");
                            }
                            // Keeps only rows with bVersion 0, bSuspended 0 and auth status 1.
                            sbQuery.AppendFormat(" and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1 ");
                            if (bSubLedgerEnabled) {
                                // Keeps rows whose sub-ledger iTreeId is 0, or whose tag has no
                                // sub-ledger, since the left join then leaves it NULL.
                                sbQuery.AppendFormat(" AND (ISNULL(subledger.iTreeId, 0) = 0)");
                            }
                            // Groups by body plus the invoice-level columns. The place-of-supply
                            // columns are included because they are selected unaggregated in this
                            // branch.
                            sbQuery.AppendFormat(" GROUP BY d.iBodyId,d.iBookNo,v.sAbbr,v.sName,h.iVoucherType,h.iDate,h.sVoucherNo,v.iVoucherType,THD.PlaceofSupply,THD.IsIGST");
                            if (lstScreenFlds.Count() > 0 || bSubLedgerEnabled)
                            {
                                if (!string.IsNullOrWhiteSpace(sValField))
                                {
                                    // Appends the collected expressions to the GROUP BY, adding a
                                    // leading comma if there is none. The list goes in only when
                                    // screen fields were given or sub-ledger is enabled.
                                    sbQuery.Append((sValField.Trim().StartsWith(",") ? sValField : "," + sValField));
                                }
                            }
                            // The outer grouping includes the footer columns and markers, so their
                            // per-invoice values are taken once rather than multiplied by the
                            // number of body rows.
                            sbQuery.AppendFormat(")a GROUP BY iBookNo,iSubLedger,sAbbr, sName, iVoucherType, iDate, PlaceofSupply,IsIGST, SPReturnsType,InvoiceNo,RoundOff,bFooterRoundOff,OtherCharges,bFooterOthChg,Discount,bFooterDiscount");



                        }
                        else
                        {

                            // Used when the header-data table has no place-of-supply column. The
                            // outer SELECT is the same, and the inner SELECT emits constants
                            // instead.
                            sbQuery.AppendFormat("Select iBookNo,iSubLedger,sAbbr,sName,iVoucherType,InvoiceNo,iDate,SUM(InvoiceValue) InvoiceValue,PlaceofSupply,IsIGST,SPReturnsType, ");
                            if (lstScreenFlds.Count() == 0)
                            {
                                sbQuery.Append("CAST(0 as decimal(20,2)) IGSTAmount,CAST(0 as decimal(20,2)) CGSTAmount,CAST(0 as decimal(20,2)) SGSTAmount,CAST(0 as decimal(20,2)) Cess,CAST(0 as decimal(20,2)) TaxableValue,RoundOff,bFooterRoundOff,OtherCharges,bFooterOthChg,Discount,bFooterDiscount ");
                            }
                            else
                            {
                                sbQuery.AppendFormat(" SUM(IGSTAmount) IGSTAmount, SUM(CGSTAmount) CGSTAmount, SUM(SGSTAmount) SGSTAmount, SUM(Cess) Cess,SUM(TaxableValue) TaxableValue,RoundOff,bFooterRoundOff,CASE WHEN (bFooterOthChg = 0) THEN SUM(OtherCharges) ELSE OtherCharges END as OtherCharges,bFooterOthChg,Discount,bFooterDiscount ");
                            }
                            sbQuery.AppendFormat(" FROM");
                            sbQuery.AppendFormat("(");
                            // PlaceofSupply and IsIGST are 0. InvoiceValue is ABS(d.mAmount2) per
                            // row rather than a SUM, so it works only with d.mAmount2 among the
                            // grouped columns, which sValField ends with.
                            sbQuery.AppendFormat("select  d.iBodyId,d.iBookNo,v.sAbbr, v.sName,h.iVoucherType, v.sAbbr + ':' + h.sVoucherNo InvoiceNo,h.iDate, ABS(d.mAmount2) InvoiceValue, 0 PlaceofSupply,0 IsIGST,");
                            if (bSubLedgerEnabled) {
                                sbQuery.AppendFormat("subledger.iMasterId iSubLedger,");
                                sValField += ",subledger.iMasterId";
                            } else {
                                sbQuery.AppendFormat("0 iSubLedger,");
                            }
                            sbQuery.AppendFormat("{0} ", sbLedgerDetails.ToString());
                            sbQuery.AppendFormat("case When  v.iVoucherType&0xff00 in (3328,7424,5632,6144,6912) then 1 when v.iVoucherType&0xff00 in (7936,8192,2304,2560,1280,768) then 2 END as SPReturnsType");
                            sbQuery.AppendFormat(" from tCore_Header_{0} h ", iYearId);
                            sbQuery.AppendFormat("Inner Join tCore_Data_{0} d on h.iHeaderId = d.iHeaderId ", iYearId);
                            // No THD join is made here, because the place-of-supply column was not
                            // found.
                            sbQuery.AppendFormat("Inner Join tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId ", iYearId);
                            sbQuery.AppendFormat("left Join tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId ", iYearId);
                            sbQuery.AppendFormat("Inner Join cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType ", iYearId);
                            sbQuery.AppendFormat("Inner Join cGST_Sections_{0} s on s.iVoucherType=h.iVoucherType ", iYearId);
                            sbQuery.AppendFormat("left Join tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = d.iBodyId ", iYearId);
                            if (bSubLedgerEnabled) {
                                sbQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = d.iBodyId)", iYearId);
                                sbQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                            }
                            // Uses the same quoting, filters and section handling as the branch
                            // with place of supply.
                            sbQuery.AppendFormat("where h.sVoucherNo = '{1}' and h.iVoucherType = {0} and d.iType = 0 and s.iNatureOfDocument = 1 ", iVtype, (sVNO ?? string.Empty).Replace("'", "''"));
                            if (!string.IsNullOrEmpty(sBType))
                            {
                                sbQuery.AppendFormat(" AND s.sSectionName in ('" + QuoteSectionNames(sBType) + "')");
                            }
                            sbQuery.AppendFormat(" and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1 ");
                            if (bSubLedgerEnabled) {
                                sbQuery.AppendFormat(" AND (ISNULL(subledger.iTreeId, 0) = 0)");
                            }
                            // THD columns are left out of this GROUP BY because they are constants
                            // here.
                            sbQuery.AppendFormat(" GROUP BY d.iBodyId,d.iBookNo,v.sAbbr,v.sName,h.iVoucherType,h.iDate,h.sVoucherNo,v.iVoucherType");
                            if (lstScreenFlds.Count() > 0 || bSubLedgerEnabled)
                            {
                                if (!string.IsNullOrWhiteSpace(sValField))
                                {
                                    sbQuery.Append((sValField.Trim().StartsWith(",") ? sValField : "," + sValField));
                                }
                            }
                            // The outer grouping is the same as in the other branch, so both
                            // variants return the same column set.
                            sbQuery.AppendFormat(")a GROUP BY iBookNo,iSubLedger,sAbbr, sName, iVoucherType, iDate, PlaceofSupply,IsIGST, SPReturnsType,InvoiceNo,RoundOff,bFooterRoundOff,OtherCharges,bFooterOthChg,Discount,bFooterDiscount");


                        }

                    }


                }
                else if (iVtype == -1)
                {
                    // Any-voucher-type path: no tax mapping is read, and every tax, charge and
                    // marker column is a literal 0 in the outer SELECT.
                    sbQuery.AppendFormat("Select iBookNo,iSubLedger,sAbbr,sName,iVoucherType,InvoiceNo,iDate,SUM(InvoiceValue) InvoiceValue,PlaceofSupply,IsIGST,SPReturnsType,0 IGSTAmount, 0 CGSTAmount, 0 SGSTAmount, 0 Cess,0 TaxableValue,0 RoundOff,0 bFooterRoundOff,0 OtherCharges,0 bFooterOthChg,0 Discount,0 bFooterDiscount ");
                    sbQuery.AppendFormat(" FROM");
                    sbQuery.AppendFormat("(");
                    // Inner rows carry only identity, date and ABS(mAmount2). Place of supply is 0
                    // because no header-data table is known.
                    sbQuery.AppendFormat("select d.iBodyId,d.iBookNo,v.sAbbr, v.sName,h.iVoucherType, v.sAbbr + ':' + h.sVoucherNo InvoiceNo,h.iDate, ABS(d.mAmount2) InvoiceValue, 0 PlaceofSupply,0 IsIGST,");
                    if (bSubLedgerEnabled) {
                        sbQuery.AppendFormat("subledger.iMasterId iSubLedger,");
                        sValField += ",subledger.iMasterId";
                    } else {
                        sbQuery.AppendFormat("0 iSubLedger,");
                    }
                    // The inner tax columns are zeros. The outer SELECT uses its own literals and
                    // never reads them.
                    sbQuery.Append("CAST(0 as decimal(20,2)) IGSTAmount,CAST(0 as decimal(20,2)) CGSTAmount,CAST(0 as decimal(20,2)) SGSTAmount,CAST(0 as decimal(20,2)) TaxableValue,");
                    sbQuery.AppendFormat("case When  v.iVoucherType&0xff00 in (3328,7424,5632,6144,6912) then 1 when v.iVoucherType&0xff00 in (7936,8192,2304,2560,1280,768) then 2 END as SPReturnsType");
                    sbQuery.AppendFormat(" FROM tCore_Header_{0} h ", iYearId);
                    sbQuery.AppendFormat("JOIN tCore_Data_{0} d on h.iHeaderId = d.iHeaderId ", iYearId);
                    sbQuery.AppendFormat("JOIN cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType ", iYearId);
                    sbQuery.AppendFormat("JOIN cGST_Sections_{0} s on s.iVoucherType=h.iVoucherType ", iYearId);
                    if (bSubLedgerEnabled) {
                        sbQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = d.iBodyId)", iYearId);
                        sbQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                    }
                    // There is no voucher type filter here, so every voucher type carrying this
                    // number is included.
                    sbQuery.AppendFormat("where h.sVoucherNo = '{0}' and d.iType = 0 and s.iNatureOfDocument = 1 ", (sVNO ?? string.Empty).Replace("'", "''"));
                    if (!string.IsNullOrEmpty(sBType))
                    {
                        sbQuery.AppendFormat(" AND s.sSectionName in ('" + QuoteSectionNames(sBType) + "')");
                    }
                    if (bSubLedgerEnabled) {
                        // With sub-ledger enabled, a positive iSubLedger narrows rows to that
                        // sub-ledger. A value of 0 or less adds no sub-ledger filter and no
                        // iTreeId filter in this path.
                        if (iSubLedger > 0) {
                            sbQuery.AppendFormat(" AND subledger.iMasterId = " + iSubLedger + " AND (ISNULL(subledger.iTreeId, 0) = 0)");
                            sbLedgerDetails.AppendFormat(" AND (ISNULL(subledger.iTreeId, 0) = 0)");
                        }
                    } else {
                        // Without sub-ledger, a positive iBookNo narrows rows to that book. The
                        // integer is concatenated directly into the text.
                        if (iBookNo > 0) {
                            sbQuery.AppendFormat(" AND d.iBookNo = " + iBookNo);
                        }
                    }
                    sbQuery.AppendFormat(" and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1 ");
                    // d.mAmount2 is grouped because InvoiceValue uses it unaggregated.
                    sbQuery.AppendFormat(" GROUP BY d.iBodyId,d.iBookNo,v.sAbbr,v.sName,h.iVoucherType,h.iDate,h.sVoucherNo,v.iVoucherType,d.mAmount2 ");
                    // In this path sValField is empty, or holds only the sub-ledger id when
                    // sub-ledger is enabled.
                    if (lstScreenFlds != null || bSubLedgerEnabled)
                    {
                        if (!string.IsNullOrWhiteSpace(sValField))
                        {
                            sbQuery.Append((sValField.Trim().StartsWith(",") ? sValField : "," + sValField));
                        }
                    }
                    // Sums the per-body invoice values into one row per invoice.
                    sbQuery.AppendFormat(")a GROUP BY iBookNo,iSubLedger,sAbbr,sName,iVoucherType,iDate,PlaceofSupply,IsIGST,SPReturnsType,InvoiceNo ");
                }


            }
            catch (Exception ex)
            {
                // The exception message is written to NorvaRaBL.log with a timestamp and returned
                // through strError. The method then returns whatever text sbQuery holds at that
                // point.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetDetailsByVTForSIQuery : " + ex.Message);
                strError = ex.Message;
            }
            return sbQuery.ToString();
        }

        /// <summary>
        /// Escapes a list of section names for a quoted SQL IN list. The names must already be
        /// separated by ',' and the caller adds the outer quotes and parentheses.
        /// </summary>
        private static string QuoteSectionNames(string sSections)
        {
            // Splits on the ',' separator, doubles the quotes inside each name, then rejoins. For
            // example, X','Y'Z becomes X','Y''Z, which the caller wraps as ('X','Y''Z').
            return string.Join("','", sSections.Split(new[] { "','" }, StringSplitOptions.None).Select(p => p.Replace("'", "''")));
        }
            #endregion
    }
}
