/*
 * Builds one SQL Server query that reads the item lines of a single authorised voucher, groups
 * them by HSN, tax rates, unit, vehicle number and exchange rate, then runs it and returns the
 * first result table. The caller's GSTFieldsMapping entries decide which year-suffixed columns
 * supply each rate, amount, taxable value and charge. Each kind uses only its first mapping, and
 * an unmapped kind becomes a literal zero. Preferences from GetPreferencesDetails choose between
 * stored amounts and amounts multiplied by each line's exchange rate, and between the product's
 * base unit and the unit entered on the line. Values mapped at footer level are carried through
 * unsummed and added to GROUP BY, while line values are summed. A failure at any stage is logged,
 * copied into strError and turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.DatabaseFactory;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using System.Linq;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns the item lines of one voucher, grouped for e-waybill preparation, or null on
        /// failure with strError set. The field mappings in lstVMD are trimmed in place.
        /// </summary>
        public DataTable GetEWayBillEntryData(int iCompId, int iVoucherType, string sVoucherNo, List<GSTFieldsMapping> lstVMD, ref string strError)
        {

            // Holds the result. On success it is replaced by the first result table, and the catch
            // sets it to null, so callers receive either the grouped rows or null, never this
            // empty table.
            DataTable dtSrt = new DataTable();
            // Receives the error text from both GetPreferencesDetails and GetData. It is copied
            // into strError only on a failure path, so on success strError keeps whatever value
            // the caller passed in.
            string strErrorMsg = string.Empty;

            try
            {
                // The query grows by appending text in a fixed order: outer SELECT list, the inner
                // derived table's SELECT list, joins, filters, GROUP BY and ORDER BY. Moving a
                // fragment changes the SQL itself, not just its layout.
                string strQuery = string.Empty;
                // The year id is added to every table name, so the query reads only that year's
                // tables.
                int iYear = GetiYearID.iYearID;
                // Each of these holds either an empty string, meaning the kind is unmapped, or a
                // column reference built from a mapping. strCRT is filled from the crt mapping,
                // strIRT from srt and strCSRT from irt, and the query uses them in those roles.
                string strCRT = string.Empty;
                string strIRT = string.Empty;
                string strCSRT = string.Empty;
                // strCess and strTxVal follow the same rule. An empty strCess makes both cess
                // columns zero, and an empty strTxVal makes the query derive the taxable value
                // from rate and tax amount instead of reading it.
                string strCess = string.Empty;
                string strTxVal = string.Empty;
                // Unlike the other references, this one keeps only the bare column name, because
                // the query reads it through the theader alias rather than through a table name
                // plus year.
                string strEWayBillVehicleNo = string.Empty;
                // Collects extra GROUP BY columns while the SELECT list is being built, so it must
                // be filled before the GROUP BY text is appended. Each entry starts with a comma,
                // and it stays empty when no value is footer-level.
                string strHeaderNFooter = string.Empty;

                // Each flag becomes true only when its mapping has iHBSFM 4. A true flag changes
                // three things: the outer SELECT stops summing that value, the value joins the
                // GROUP BY, and the footer screen table is joined.
                bool bRoundOff = false;
                bool bOthChg = false;
                bool bDiscount = false;
                bool bCesNonAdVal = false;
                bool bStateCes = false;
                bool bStateCesNonAdvlAmt = false;

                // Column references for the six charge and cess kinds. They are filled only when
                // iHBSFM is 3 or 4 and the column name is non-empty. Otherwise the inner query
                // selects a constant zero for that kind.
                string strRndOff = string.Empty;
                string strOthchg = string.Empty;
                string strDis = string.Empty;
                string strCesNonAdVal = string.Empty;
                string strStateCesVal = string.Empty;
                string strStateCesAdvlAmt = string.Empty;

                // Names are trimmed before matching, because the matches below compare exact
                // strings and stray spaces would hide a mapping.
                lstVMD.ForEach(x =>
                {
                    // A null field or parameter name throws here, and the catch at the end turns
                    // that into a null result with the exception message in strError. Because the
                    // objects are changed in place, the caller's list keeps the trimmed names
                    // afterwards.
                    x.sFocusFieldName = x.sFocusFieldName.Trim();
                    x.sParameterName = x.sParameterName.Trim();
                });

                // "crt" and "srt" are collected together. Both then decide whether the CGST/SGST
                // pair is available.
                var lstGSTParameter = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                // Parameter names are compared with ordinary string equality, which is
                // case-sensitive, so a mapping named Crt or IRT is not picked up. The list may
                // hold several mappings with the same name, but only the first is used below.
                var lstIntGSTParameter = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                var lstCessGSTParameter = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                var lstTxblGSTParameter = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                var lstRoundOffGSTParameter = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                // The vehicle mapping and the six charge and cess mappings are matched the same
                // way, on their exact mixed-case names.
                var lstEWayBillVehiclrGSTParameter = lstVMD.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList();
                var lstEWayBillOtherChrgsGSTParameter = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                var lstEWayBillDiscountGSTParameter = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                var lstEWayBillCessNonAdValGSTParameter = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                var lstEWayBillStateCesGSTParameter = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                var lstEWayBillStateCesNonAdvlAmtGSTParameter = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                // Only the first vehicle mapping counts. Its table name and iHBSFM are not read,
                // so any mapping with a non-empty column makes the query read that column of the
                // voucher-type header table.
                if (lstEWayBillVehiclrGSTParameter.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstEWayBillVehiclrGSTParameter[0].sColumn))
                    {
                        strEWayBillVehicleNo = lstEWayBillVehiclrGSTParameter[0].sColumn;
                    }
                }

                // For each kind, only the first matching mapping is used, and an empty column name
                // leaves its expression empty.
                if (lstGSTParameter.Count > 0)
                {
                    // The combined list is split again so that crt and srt can each come from
                    // their own first entry. Either one may be missing, and the layout choice in
                    // the query decides what the query does then.
                    var lstCRTParameter = lstGSTParameter.Where(x => x.sParameterName == "crt").ToList();
                    var lstSRTParameter = lstGSTParameter.Where(x => x.sParameterName == "srt").ToList();
                    // The reference resolves only if sTableName plus the year names a table joined
                    // in the query, including any trailing underscore. Example: table
                    // tCore_IndtaBodyScreenData_, year 5 and column CGSTInput give
                    // tCore_IndtaBodyScreenData_5.CGSTInput. The query then reads CGSTVal as the
                    // amount.
                    if (lstCRTParameter.Count > 0 && !string.IsNullOrEmpty(lstCRTParameter[0].sColumn))
                    {
                        // Column references are built as table name plus year id, a dot and the
                        // column, matching the year-suffixed tables in the query.
                        strCRT = lstCRTParameter[0].sTableName + iYear + "." + lstCRTParameter[0].sColumn;
                    }
                    // The srt mapping lands in strIRT. The query reads that column as the SGST
                    // rate, and the same column with Input renamed to Val as the SGST amount.
                    if (lstSRTParameter.Count > 0 && !string.IsNullOrEmpty(lstSRTParameter[0].sColumn))
                    {
                        strIRT = lstSRTParameter[0].sTableName + iYear + "." + lstSRTParameter[0].sColumn;
                    }
                }

                // The irt mapping lands in strCSRT. Its presence decides whether the query can
                // prefer an IGST rate over the CGST/SGST pair.
                if (lstIntGSTParameter.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIntGSTParameter[0].sColumn))
                    {
                        strCSRT = lstIntGSTParameter[0].sTableName + iYear + "." + lstIntGSTParameter[0].sColumn;
                    }
                }

                // The cess mapping has no iHBSFM check, unlike the charge kinds below, so any
                // mapping with a non-empty column is used.
                if (lstCessGSTParameter.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCessGSTParameter[0].sColumn))
                    {
                        strCess = lstCessGSTParameter[0].sTableName + iYear + "." + lstCessGSTParameter[0].sColumn;
                    }
                }

                // The taxable-value reference is built from the column as mapped. The query reads
                // it only after replacing Input with Val, so a mapping that names an Input column
                // is read from its Val column.
                if (lstTxblGSTParameter.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTxblGSTParameter[0].sColumn))
                    {
                        strTxVal = lstTxblGSTParameter[0].sTableName + iYear + "." + lstTxblGSTParameter[0].sColumn;
                    }
                }

                // With any other iHBSFM value, for example 1, the round-off mapping is ignored
                // entirely. strRndOff stays empty and bRoundOff stays false, so the query sums a
                // constant zero.
                if (lstRoundOffGSTParameter.Count > 0)
                {
                    // Only iHBSFM 3 or 4 maps a column. Value 4 also marks the value as a footer
                    // value, which changes how the query totals it.
                    if (lstRoundOffGSTParameter[0].iHBSFM == 3 || lstRoundOffGSTParameter[0].iHBSFM == 4)
                    {
                        // The footer flag is set even when the column name is empty. The query
                        // then selects a constant 0 as RoundOff but still groups on it and joins
                        // the footer table.
                        if (!string.IsNullOrEmpty(lstRoundOffGSTParameter[0].sColumn))
                        {
                            strRndOff = lstRoundOffGSTParameter[0].sTableName + iYear + "." + lstRoundOffGSTParameter[0].sColumn;
                        }
                        if (lstRoundOffGSTParameter[0].iHBSFM == 4)
                        {
                            bRoundOff = true;
                        }
                    }
                }
                // Other charges follow the round-off rule. iHBSFM 3 gives a line value that is
                // summed, and 4 gives a footer value carried once per group.
                if (lstEWayBillOtherChrgsGSTParameter.Count > 0)
                {
                    if (lstEWayBillOtherChrgsGSTParameter[0].iHBSFM == 3 || lstEWayBillOtherChrgsGSTParameter[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstEWayBillOtherChrgsGSTParameter[0].sColumn))
                        {
                            strOthchg = lstEWayBillOtherChrgsGSTParameter[0].sTableName + iYear + "." + lstEWayBillOtherChrgsGSTParameter[0].sColumn;
                        }
                        if (lstEWayBillOtherChrgsGSTParameter[0].iHBSFM == 4)
                        {
                            bOthChg = true;
                        }
                    }
                }

                // Discount uses the same 3-or-4 rule. A footer discount of 50.00 on a three-line
                // invoice stays 50.00 per group instead of becoming 150.00.
                if (lstEWayBillDiscountGSTParameter.Count > 0)
                {
                    if (lstEWayBillDiscountGSTParameter[0].iHBSFM == 3 || lstEWayBillDiscountGSTParameter[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstEWayBillDiscountGSTParameter[0].sColumn))
                        {
                            strDis = lstEWayBillDiscountGSTParameter[0].sTableName + iYear + "." + lstEWayBillDiscountGSTParameter[0].sColumn;
                        }
                        if (lstEWayBillDiscountGSTParameter[0].iHBSFM == 4)
                        {
                            bDiscount = true;
                        }
                    }
                }

                // The non-ad-valorem cess amount follows the same rule and is read through its Val
                // column like the other amounts.
                if (lstEWayBillCessNonAdValGSTParameter.Count > 0)
                {
                    if (lstEWayBillCessNonAdValGSTParameter[0].iHBSFM == 3 || lstEWayBillCessNonAdValGSTParameter[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstEWayBillCessNonAdValGSTParameter[0].sColumn))
                        {
                            strCesNonAdVal = lstEWayBillCessNonAdValGSTParameter[0].sTableName + iYear + "." + lstEWayBillCessNonAdValGSTParameter[0].sColumn;
                        }
                        if (lstEWayBillCessNonAdValGSTParameter[0].iHBSFM == 4)
                        {
                            bCesNonAdVal = true;
                        }
                    }
                }

                // State cess uses one reference for two columns: a rate read from the column as
                // mapped, and an amount read after the Input-to-Val rename.
                if (lstEWayBillStateCesGSTParameter.Count > 0)
                {
                    if (lstEWayBillStateCesGSTParameter[0].iHBSFM == 3 || lstEWayBillStateCesGSTParameter[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstEWayBillStateCesGSTParameter[0].sColumn))
                        {
                            strStateCesVal = lstEWayBillStateCesGSTParameter[0].sTableName + iYear + "." + lstEWayBillStateCesGSTParameter[0].sColumn;
                        }
                        if (lstEWayBillStateCesGSTParameter[0].iHBSFM == 4)
                        {
                            bStateCes = true;
                        }
                    }
                }

                // The last charge kind follows the same 3-or-4 rule. Like the others, its flag
                // also brings the footer screen table into the joins.
                if (lstEWayBillStateCesNonAdvlAmtGSTParameter.Count > 0)
                {
                    if (lstEWayBillStateCesNonAdvlAmtGSTParameter[0].iHBSFM == 3 || lstEWayBillStateCesNonAdvlAmtGSTParameter[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstEWayBillStateCesNonAdvlAmtGSTParameter[0].sColumn))
                        {
                            strStateCesAdvlAmt = lstEWayBillStateCesNonAdvlAmtGSTParameter[0].sTableName + iYear + "." + lstEWayBillStateCesNonAdvlAmtGSTParameter[0].sColumn;
                        }
                        if (lstEWayBillStateCesNonAdvlAmtGSTParameter[0].iHBSFM == 4)
                        {
                            bStateCesNonAdvlAmt = true;
                        }
                    }
                }


                // This company id is used only to read preferences. The query itself runs with the
                // iCompId the caller passed in.
                int iConnId = 0;

                // Under ASP.NET the company id comes from the session, and under WPF it comes from
                // application properties. It picks which preferences are read.
                if (System.Web.HttpRuntime.AppDomainAppId != null)
                {
                    // A missing session entry is null, which Convert.ToInt32 turns into 0, and
                    // that 0 is passed on to GetPreferencesDetails.
                    iConnId = Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]);
                }
                else
                {
                    // The desktop path reads the id from the application's property bag under the
                    // key CompId instead of CompanyId.
                    iConnId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                }
                // Preferences are read for the same year id as the query tables. Only
                // bReportTransCurrency and bReportUOM are used from them below.
                DradeVel.DataStructs.GSTPreferences objPrefernace = GetPreferencesDetails(iConnId, iYear, ref strErrorMsg);

                // Without preferences the currency and unit choices cannot be made. The method
                // logs the error, hands it back through strError and returns null.
                if (objPrefernace == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillEntryData - Query Error : " + strErrorMsg);
                    strError = strErrorMsg;
                    // Returning here skips building the query entirely, so missing preferences
                    // never produce a partial table.
                    return null;
                }

                // Single quotes are doubled because the voucher number is placed inside a quoted
                // SQL literal. A null voucher number becomes an empty literal.
                string strVoucherNo = (sVoucherNo ?? string.Empty).Replace("'", "''");

                // Transaction-currency mode keeps amounts as stored. The else branch builds the
                // same query with amounts multiplied by the exchange rate.
                if (objPrefernace.bReportTransCurrency == true)
                {
                    // Outer SELECT over the derived table a, which holds one row per item line.
                    // Columns are renamed with d and s prefixes, such as HSN to sHSN, and those
                    // are the column names callers find in the returned table.
                    strQuery = strQuery + "SELECT iHeaderId,VType,InvNo,HSN sHSN,";
                    // Each line's quantity is already cast to two decimals in the inner query, and
                    // the group sum is cast again. When no line matches, GROUP BY makes no groups
                    // and the query returns no rows rather than a zero row.
                    strQuery = strQuery + "CAST(ISNULL(SUM(Quantity),0) as decimal(20,2)) dQuantity,";
                    // Rate and the three tax rates are grouping keys, so they appear without
                    // aggregation. Lines at IGST 18.00 and lines at CGST 9.00 plus SGST 9.00 land
                    // in different rows, even though both have Rate 18.00.
                    strQuery = strQuery + "Rate dRate,IGST dIGSTRate,CGST dCGSTRate,SGST dSGSTRate,CessRate dCessRate,";
                    // Amounts are plain sums per group, left in the currency they were stored in.
                    // Two lines with IGSTAmount 90.00 and 36.00 give dIGSTAmount 126.00.
                    strQuery = strQuery + "SUM(IGSTAmount) dIGSTAmount,SUM(CGSTAmount) dCGSTAmount,SUM(SGSTAmount) dSGSTAmount,SUM(Cess) dCessAmount,SUM(TaxableValue) dTaxableValue,";

                    if (bRoundOff == true)
                    {
                        // A footer-level value (iHBSFM 4) repeats on every item line of the
                        // invoice. Summing it would multiply it by the line count: two lines with
                        // round-off 0.40 would give 0.80. So it is selected as is and added to
                        // GROUP BY.
                        strQuery = strQuery + "(RoundOff) RoundOff,";
                        // Every column collected here is appended to GROUP BY. SQL needs each
                        // selected column that is not aggregated to be grouped.
                        strHeaderNFooter = strHeaderNFooter + ",RoundOff";
                    }
                    else
                    {
                        // Line-level values (iHBSFM 3, or no mapping) vary by line and are summed
                        // per group.
                        strQuery = strQuery + "SUM(RoundOff) RoundOff,";
                    }

                    // Other charges make the same footer-or-summed choice as round-off, and the
                    // footer case adds OtherCharges to the GROUP BY text.
                    if (bOthChg == true)
                    {
                        strQuery = strQuery + "(OtherCharges) OtherCharges,";
                        strHeaderNFooter = strHeaderNFooter + ",OtherCharges";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(OtherCharges) OtherCharges,";
                    }

                    // Discount: a footer value passes through once per group, and line values are
                    // summed, for example 10.00 + 5.00 = 15.00.
                    if (bDiscount == true)
                    {
                        strQuery = strQuery + "(Discount) Discount,";
                        strHeaderNFooter = strHeaderNFooter + ",Discount";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(Discount) Discount,";
                    }

                    // The non-ad-valorem cess makes the same choice. Under the footer flag, its
                    // value is grouped rather than added up.
                    if (bCesNonAdVal == true)
                    {
                        strQuery = strQuery + "(CesNonAdVal) CesNonAdVal,";
                        strHeaderNFooter = strHeaderNFooter + ",CesNonAdVal";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(CesNonAdVal) CesNonAdVal,";
                    }

                    // The state cess amount makes the same choice. Its rate is handled separately
                    // as a grouping key.
                    if (bStateCes == true)
                    {
                        strQuery = strQuery + "(StateCesAmt) StateCesAmt,";
                        strHeaderNFooter = strHeaderNFooter + ",StateCesAmt";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(StateCesAmt) StateCesAmt,";
                    }

                    // The last charge kind makes the same choice. After this, strHeaderNFooter
                    // holds every footer-level column in a fixed order.
                    if (bStateCesNonAdvlAmt == true)
                    {
                        strQuery = strQuery + "(StateCesNonAdvlAmt) StateCesNonAdvlAmt,";
                        strHeaderNFooter = strHeaderNFooter + ",StateCesNonAdvlAmt";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(StateCesNonAdvlAmt) StateCesNonAdvlAmt,";
                    }

                    // The footer flags are constants within one query run and are listed in GROUP
                    // BY, so they pass through unchanged. StateCesRate is also a grouping key, so
                    // lines with different state cess rates stay in separate rows.
                    strQuery = strQuery + "bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt,";
                    // FUnits is the raw unit name and Units is the value returned by
                    // dbo.fGST_GetFUnits for it. Both are grouping keys, and Units is returned as
                    // sUnits.
                    strQuery = strQuery + "FUnits,Units sUnits,";
                    // fExchangeRate is returned in this branch too, even though amounts are not
                    // multiplied by it here, so callers can still read each group's rate.
                    strQuery = strQuery + "fExchangeRate,VehicleNo ";

                    // The inner query, aliased a, must produce exactly one column under each name
                    // the outer list uses. A missing or duplicated column makes the whole query
                    // fail, and the method then returns null.
                    strQuery = strQuery + " FROM (";
                    // Header id, voucher type and voucher number are grouping keys too. If several
                    // headers match the voucher number, their lines stay in separate rows.
                    strQuery = strQuery + "SELECT tCore_Header_" + iYear + ".iHeaderId,tCore_Header_" + iYear + ".iVoucherType VType,tCore_Header_" + iYear + ".sVoucherNo InvNo,";
                    // A product without an HSN gives an empty string, so all such lines group
                    // together under it. A line with no currency row gets exchange rate 1.
                    strQuery = strQuery + "ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(mCurrency.fExchangeRate, 1) fExchangeRate,";

                    // Four layouts exist for the tax columns, chosen by which rate mappings exist:
                    // irt with crt or srt, irt alone, crt and srt together, or none of these. For
                    // example, mapping only crt and srt picks the third layout.
                    if ((!string.IsNullOrEmpty(strCRT) || !string.IsNullOrEmpty(strIRT)) && !string.IsNullOrEmpty(strCSRT))
                    {
                        // An unmapped half of the CGST/SGST pair is read as a literal 0.
                        if (string.IsNullOrEmpty(strCRT)) strCRT = "0";
                        if (string.IsNullOrEmpty(strIRT)) strIRT = "0";
                        // Amount columns are found by replacing "Input" with "Val" in the rate
                        // column name, so each mapped rate column must have a matching amount
                        // column named that way. IGST takes its rate from the "irt" mapping, CGST
                        // from "crt" and SGST from "srt".
                        strQuery = strQuery + "CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + strCRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + strIRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,";
                        // When an IGST rate is present it is the line's rate. Otherwise CGST and
                        // SGST are added, for example 9.00 + 9.00 = 18.00.
                        strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) ELSE (CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2))) END as Rate,";
                        // ValidRate is 1 only when the resulting rate, rounded to two decimals, is
                        // one of the listed rates. It is 0 for any other value.
                        strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + strCRT + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,";

                        if (string.IsNullOrEmpty(strTxVal))
                        {
                            // With no taxable-value mapping, the taxable value is worked back from
                            // the tax as 100 / rate * amount. For example, rate 18.00 and amount
                            // 180.00 give about 1000.00. NULLIF turns a zero rate into NULL so
                            // there is no divide-by-zero, and ISNULL then gives 0.
                            strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,";
                            // InvValue is the tax amount plus the derived taxable value. When
                            // every rate is zero it falls back to the line's mAmount2, so untaxed
                            // lines still carry a value.
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCSRT + ",0) + ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0) END) END as InvValue,";
                        }
                        else
                        {
                            // With a taxable-value mapping, InvValue is the tax amount plus that
                            // mapped value instead of a derived one. The zero-rate case still
                            // falls back to mAmount2.
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCSRT + ",0) + ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,";
                        }
                    }
                    else if (!string.IsNullOrEmpty(strCSRT))
                    {
                        // With only IGST mapped, the CGST and SGST columns are zero and the rate
                        // is the IGST rate.
                        strQuery = strQuery + "CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,";
                        // With only irt mapped, Rate is the stored IGST rate cast to two decimals.
                        // A line with no IGST value gets Rate 0.00.
                        strQuery = strQuery + "CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) Rate,";
                        strQuery = strQuery + "CASE WHEN (CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,";

                        // TaxableValue is produced here only when it must be derived. A mapped
                        // taxable value is added later with the other mapped columns.
                        if (string.IsNullOrEmpty(strTxVal))
                        {
                            // Example: IGST rate 5.00 and amount 25.00 give 100 / 5.00 * 25.00 =
                            // 500.00. A zero amount also goes through NULLIF, so its taxable value
                            // is 0 rather than the line amount.
                            strQuery = strQuery + "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,";
                            strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,";
                        }
                        else
                        {
                            strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                        }
                    }
                    else if (!string.IsNullOrEmpty(strCRT) && !string.IsNullOrEmpty(strIRT))
                    {
                        // With only CGST and SGST mapped, IGST is zero and the rate is their sum.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + strCRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + strIRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,";
                        // Rate is the sum of the pair, for example 2.50 + 2.50 = 5.00. There is no
                        // CASE here because there is no IGST rate to prefer.
                        strQuery = strQuery + "CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2)) Rate,";
                        strQuery = strQuery + "CASE WHEN ((CAST(ISNULL(" + strCRT + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,";

                        if (string.IsNullOrEmpty(strTxVal))
                        {
                            // The derivation divides by the summed rate and multiplies by the
                            // summed amount. CGST and SGST of 6.00 each with amounts of 60.00 each
                            // give 100 / 12.00 * 120.00, about 1000.00.
                            strQuery = strQuery + "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,";
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0)) END as InvValue,";
                        }
                        else
                        {
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                        }
                    }
                    else
                    {
                        // With no rate mapping every tax column is zero and ValidRate is 0.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,";
                        // Every line in this layout has Rate 0.00, so only HSN, unit, vehicle
                        // number and the other keys separate the groups. A lone crt or srt mapping
                        // without irt also lands here, with all taxes zero.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20, 2)) InvValue,";
                    }

                    if (!string.IsNullOrEmpty(strCess))
                    {
                        // The cess rate comes from the mapped column and the cess amount from its
                        // "Val" counterpart.
                        strQuery = strQuery + "CAST(ISNULL(" + strCess + ",0) as decimal(20, 2)) CessRate,CAST(ISNULL(" + strCess.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess, ";
                    }
                    else
                    {
                        // Without a cess mapping both cess columns are zero, so every group
                        // reports dCessRate 0.00 and dCessAmount 0.00.
                        strQuery = strQuery + "CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess, ";
                    }

                    if (!string.IsNullOrEmpty(strTxVal))
                    {
                        // TaxableValue is added here only when mapped, or as zero when no rate
                        // branch derives it. When it is derived, the tax branch above already added it, and
                        // the outer SUM needs exactly one such column.
                        strQuery = strQuery + "CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,";
                    }
                    else if (string.IsNullOrEmpty(strCSRT) && (string.IsNullOrEmpty(strCRT) || string.IsNullOrEmpty(strIRT)))
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) TaxableValue, ";
                    }

                    // Round-off is read through the Val column name as well, so a mapping that
                    // names an Input column reads its Val counterpart.
                    if (!string.IsNullOrEmpty(strRndOff))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strRndOff.Replace("Input", "Val") + ", 0) as decimal(20, 2)) RoundOff,";
                    }
                    else
                    {
                        // An unmapped round-off is zero on every line, and the outer query then
                        // sums it or passes it through according to bRoundOff.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) RoundOff,";
                    }

                    // The flag is written as a constant column, so each returned row tells callers
                    // whether round-off was treated as a footer value.
                    if (bRoundOff == true)
                    {
                        strQuery = strQuery + "1 bFooterRoundOff,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterRoundOff,";
                    }

                    // Other charges are read through the Val name of the mapped column, or are
                    // zero when unmapped.
                    if (!string.IsNullOrEmpty(strOthchg))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strOthchg.Replace("Input", "Val") + ", 0) as decimal(20, 2)) OtherCharges,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges,";
                    }

                    // Constant footer flag for other charges. It matches the choice between summed
                    // and unsummed made in the outer list.
                    if (bOthChg == true)
                    {
                        strQuery = strQuery + "1 bFooterOthChg,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterOthChg,";
                    }

                    // Discount is read through the Val name of the mapped column, or is zero when
                    // unmapped.
                    if (!string.IsNullOrEmpty(strDis))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strDis.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Discount,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                    }

                    // Constant footer flag for discount. It matches the outer choice for the same
                    // value.
                    if (bDiscount == true)
                    {
                        strQuery = strQuery + "1 bFooterDiscount,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterDiscount,";
                    }

                    // The non-ad-valorem cess amount is read through its Val name, or is zero when
                    // unmapped.
                    if (!string.IsNullOrEmpty(strCesNonAdVal))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CesNonAdVal,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) CesNonAdVal,";
                    }

                    // Constant footer flag for the non-ad-valorem cess.
                    if (bCesNonAdVal == true)
                    {
                        strQuery = strQuery + "1 bFooterCesNonAdVal,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterCesNonAdVal,";
                    }

                    if (!string.IsNullOrEmpty(strStateCesVal))
                    {
                        // The state cess rate and amount follow the same Input-to-Val naming rule.
                        strQuery = strQuery + "CAST(ISNULL(" + strStateCesVal + ",0) as decimal(20, 2)) StateCesRate,CAST(ISNULL(" + strStateCesVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesAmt,";
                    }
                    else
                    {
                        // An unmapped state cess puts zero into both rate and amount, so
                        // StateCesRate never splits groups in that case.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,CAST(ISNULL(0,0) as decimal(20,2)) StateCesAmt,";
                    }

                    // Constant footer flag for the state cess amount.
                    if (bStateCes == true)
                    {
                        strQuery = strQuery + "1 bFooterStateCes,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterStateCes,";
                    }

                    // The state cess non-ad-valorem amount is read through its Val name, or is
                    // zero when unmapped. It is the last column before the vehicle and unit
                    // columns.
                    if (!string.IsNullOrEmpty(strStateCesAdvlAmt))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strStateCesAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesNonAdvlAmt,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) StateCesNonAdvlAmt,";
                    }

                    // Constant footer flag for the last charge kind.
                    if (bStateCesNonAdvlAmt == true)
                    {
                        strQuery = strQuery + "1 bFooterStateCesNonAdvlAmt,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterStateCesNonAdvlAmt,";
                    }


                    if (!string.IsNullOrEmpty(strEWayBillVehicleNo))
                    {
                        // The vehicle number is read from the voucher-type header table, aliased
                        // theader, using the mapped column.
                        strQuery = strQuery + "ISNULL(theader." + strEWayBillVehicleNo + ",'') VehicleNo,";
                    }
                    else
                    {
                        // With no vehicle mapping every line has an empty vehicle number, so that
                        // grouping key never splits rows.
                        strQuery = strQuery + "'' VehicleNo,";
                    }

                    // With bReportUOM the quantity and unit come from the product's default base
                    // unit. Otherwise they come from the unit entered on the line.
                    if (objPrefernace.bReportUOM == true)
                    {
                        // The unit comes from the product master, and dbo.fGST_GetFUnits is
                        // applied to it for the Units column. The quantity is fQuantityInBase, so
                        // it is counted in the base unit, whatever unit was entered on the line.
                        strQuery = strQuery + "ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,";
                        // ABS makes quantities positive whatever the sign they are stored with.
                        strQuery = strQuery + "ISNULL(CAST(ABS(tCore_Indta_" + iYear + ".fQuantityInBase) as decimal(20, 2)),0) Quantity";
                    }
                    else
                    {
                        // The entered unit comes through the left-joined mCore_Units, and a line
                        // with no matching unit gets an empty FUnits. Lines of one HSN entered in
                        // different units land in different rows.
                        strQuery = strQuery + "ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,";
                        strQuery = strQuery + "ISNULL(CAST(ABS(tCore_Indta_" + iYear + ".fQuantity) as decimal(20, 2)),0) Quantity";
                    }

                    // The year's core header table is the root of the joins that follow.
                    strQuery = strQuery + " FROM tCore_Header_" + iYear + "";
                    // Inner join, so only headers with data lines appear, and each data line
                    // becomes one candidate row before the filters apply.
                    strQuery = strQuery + " JOIN tCore_Data_" + iYear + " ON tCore_Data_" + iYear + ".iHeaderId = tCore_Header_" + iYear + ".iHeaderId";
                    // Inner join on voucher type, so a voucher type with no row in that year's
                    // cCore_Vouchers table gives no result rows.
                    strQuery = strQuery + "  JOIN cCore_Vouchers_" + iYear + " ON cCore_Vouchers_" + iYear + ".iVoucherType = tCore_Header_" + iYear + ".iVoucherType";

                    // Header and body tables are named per voucher type and year, so iVoucherType
                    // is placed into the table name.
                    strQuery = strQuery + " LEFT JOIN tCore_HeaderData" + iVoucherType + "_" + iYear + " theader ON theader.iHeaderId = tCore_Header_" + iYear + ".iHeaderId";
                    strQuery = strQuery + " LEFT JOIN tCore_Data" + iVoucherType + "_" + iYear + " tbody ON tbody.iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    // Inner join on the inventory row. Data lines without one are dropped, and the
                    // product, unit and quantity all come from this row.
                    strQuery = strQuery + " JOIN tCore_Indta_" + iYear + " ON tCore_Indta_" + iYear + ".iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    // Left join, so lines without body screen data remain. Mapped columns from
                    // this table then read as NULL and become 0 through ISNULL.
                    strQuery = strQuery + " LEFT JOIN tCore_IndtaBodyScreenData_" + iYear + " ON tCore_IndtaBodyScreenData_" + iYear + ".iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    // Product master view, which supplies the name, code, HSN and default base
                    // unit.
                    strQuery = strQuery + " LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_" + iYear + ".iProduct";
                    // The account is matched on the data line's iBookNo.
                    strQuery = strQuery + " LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_" + iYear + ".iBookNo";
                    // Master for the entered unit. Only its name is read, and only when bReportUOM
                    // is false.
                    strQuery = strQuery + " LEFT JOIN mCore_Units on tCore_Indta_" + iYear + ".iUnit = mCore_Units.iMasterId";

                    // The footer screen table is joined only when some value is footer-level. It
                    // is keyed by header, so it matches every line of the invoice.
                    if (bOthChg || bDiscount || bCesNonAdVal || bStateCes || bStateCesNonAdvlAmt || bRoundOff)
                    {
                        // The footer mappings refer to columns of this table by the table name
                        // plus the year.
                        strQuery = strQuery + " LEFT JOIN tCore_IndtaFooterScreenData_" + iYear + " on tCore_IndtaFooterScreenData_" + iYear + ".iHeaderId = tCore_Header_" + iYear + ".iHeaderId";
                    }

                    // A missing currency row gives NULL, which ISNULL turns into exchange rate 1.
                    strQuery = strQuery + " LEFT JOIN tCore_Data_FX_" + iYear + " mCurrency ON mCurrency.iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    // iVoucherType is an int, so it is written into the SQL as a number, while the
                    // voucher number goes in as the escaped quoted literal.
                    strQuery = strQuery + " WHERE tCore_Header_" + iYear + ".iVoucherType = " + iVoucherType + " AND tCore_Header_" + iYear + ".sVoucherNo='" + strVoucherNo + "' ";
                    // Only authorised, current-version, unsuspended vouchers are read.
                    strQuery = strQuery + " AND tCore_Header_" + iYear + ".iAuth = 1 AND tCore_Header_" + iYear + ".bVersion = 0 AND tCore_Header_" + iYear + ".bSuspended = 0";
                    // iType 0 restricts the rows to item lines of the voucher.
                    strQuery = strQuery + " AND (tCore_Data_" + iYear + ".iType = 0)";
                    // The filter on the left-joined product and account makes lines without a
                    // matching product or account drop out, as with an inner join.
                    strQuery = strQuery + " AND vmCore_Product.iTreeId = 0";
                    strQuery = strQuery + " AND vmCore_Account.iTreeId = 0";

                    // The grouping keys give one output row per HSN, rate set, unit, vehicle
                    // number and exchange rate. Lines with different exchange rates therefore stay
                    // in separate rows.
                    strQuery = strQuery + " )a GROUP BY iHeaderId,VType,InvNo,HSN,Rate,IGST,CGST,SGST,CessRate,VehicleNo,FUnits,Units,fExchangeRate,";
                    // The flag columns are selected without aggregation in the outer list, so they
                    // must be grouped as well.
                    strQuery = strQuery + "bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt";
                    // The footer columns are appended after the fixed keys. For example, with
                    // bRoundOff and bDiscount true the suffix is ,RoundOff,Discount.
                    if (!string.IsNullOrEmpty(strHeaderNFooter))
                    {
                        // The collected text already starts with a comma, so this check avoids
                        // doubling it.
                        strQuery = strQuery + (strHeaderNFooter.Trim().StartsWith(",") ? strHeaderNFooter : "," + strHeaderNFooter);
                    }

                    // Rows are ordered by HSN and then unit, so lines with the same code come
                    // together.
                    strQuery = strQuery + " ORDER BY HSN,Units";
                }
                else
                {
                    // Same outer list as the transaction-currency branch, except that every money
                    // amount is multiplied by the line's exchange rate.
                    strQuery = strQuery + "SELECT iHeaderId,VType,InvNo,HSN sHSN,";
                    // Quantities are counts, not money, so they are summed without conversion.
                    strQuery = strQuery + "CAST(ISNULL(SUM(Quantity),0) as decimal(20,2)) dQuantity,";
                    // Rates are percentages and stay unconverted. They remain grouping keys as in
                    // the other branch.
                    strQuery = strQuery + "Rate dRate,IGST dIGSTRate,CGST dCGSTRate,SGST dSGSTRate,CessRate dCessRate,";
                    // When amounts are not reported in transaction currency, each amount is
                    // converted with the line's exchange rate before summing. A missing rate
                    // counts as 1, so the amount stays unchanged.
                    strQuery = strQuery + "SUM(IGSTAmount * ISNULL(fExchangeRate, 1)) dIGSTAmount,SUM(CGSTAmount * ISNULL(fExchangeRate, 1)) dCGSTAmount,SUM(SGSTAmount * ISNULL(fExchangeRate, 1)) dSGSTAmount,SUM(Cess * ISNULL(fExchangeRate, 1)) dCessAmount,SUM(TaxableValue * ISNULL(fExchangeRate, 1)) dTaxableValue,";

                    if (bRoundOff == true)
                    {
                        // A footer value is converted without SUM for the same reason as the
                        // summed case: it repeats on each line and must not be added up.
                        strQuery = strQuery + "(RoundOff * ISNULL(fExchangeRate, 1)) RoundOff,";
                        // RoundOff and fExchangeRate are both in GROUP BY, so the unaggregated
                        // product is valid SQL. Example: a footer round-off of 0.50 at rate 80
                        // gives 40.00 once per group.
                        strHeaderNFooter = strHeaderNFooter + ",RoundOff";
                    }
                    else
                    {
                        // Line values are converted one by one before summing. Lines of 0.20 and
                        // 0.30 at rate 80 give 16.00 + 24.00 = 40.00.
                        strQuery = strQuery + "SUM(RoundOff * ISNULL(fExchangeRate, 1)) RoundOff,";
                    }

                    // Other charges are converted per line and then summed, or passed through
                    // converted when they are footer-level.
                    if (bOthChg == true)
                    {
                        strQuery = strQuery + "(OtherCharges * ISNULL(fExchangeRate, 1)) OtherCharges,";
                        strHeaderNFooter = strHeaderNFooter + ",OtherCharges";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(OtherCharges * ISNULL(fExchangeRate, 1)) OtherCharges,";
                    }

                    // Discount is converted the same way. A footer discount is added to GROUP BY
                    // so that its converted value appears once per group.
                    if (bDiscount == true)
                    {
                        strQuery = strQuery + "(Discount * ISNULL(fExchangeRate, 1)) Discount,";
                        strHeaderNFooter = strHeaderNFooter + ",Discount";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(Discount * ISNULL(fExchangeRate, 1)) Discount,";
                    }

                    // The non-ad-valorem cess is converted the same way.
                    if (bCesNonAdVal == true)
                    {
                        strQuery = strQuery + "(CesNonAdVal * ISNULL(fExchangeRate, 1)) CesNonAdVal,";
                        strHeaderNFooter = strHeaderNFooter + ",CesNonAdVal";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(CesNonAdVal * ISNULL(fExchangeRate, 1)) CesNonAdVal,";
                    }

                    // The state cess amount is converted the same way. The state cess rate stays
                    // unconverted as a grouping key.
                    if (bStateCes == true)
                    {
                        strQuery = strQuery + "(StateCesAmt * ISNULL(fExchangeRate, 1)) StateCesAmt,";
                        strHeaderNFooter = strHeaderNFooter + ",StateCesAmt";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(StateCesAmt * ISNULL(fExchangeRate, 1)) StateCesAmt,";
                    }

                    // The last charge kind is converted the same way and completes the footer
                    // column suffix.
                    if (bStateCesNonAdvlAmt == true)
                    {
                        strQuery = strQuery + "(StateCesNonAdvlAmt * ISNULL(fExchangeRate, 1)) StateCesNonAdvlAmt,";
                        strHeaderNFooter = strHeaderNFooter + ",StateCesNonAdvlAmt";
                    }
                    else
                    {
                        strQuery = strQuery + "SUM(StateCesNonAdvlAmt * ISNULL(fExchangeRate, 1)) StateCesNonAdvlAmt,";
                    }

                    // Flags and grouping columns are selected as in the other branch.
                    strQuery = strQuery + "bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt,";
                    strQuery = strQuery + "FUnits,Units sUnits,";
                    // fExchangeRate is a grouping key here too. Lines at rates 80 and 82 never
                    // share a row, so each converted sum uses a single rate.
                    strQuery = strQuery + "fExchangeRate,VehicleNo ";

                    // The inner table is built exactly as in the transaction-currency branch. Both
                    // copies must stay in step, because both outer lists use the same column
                    // names.
                    strQuery = strQuery + " FROM (";
                    strQuery = strQuery + "SELECT tCore_Header_" + iYear + ".iHeaderId,tCore_Header_" + iYear + ".iVoucherType VType,tCore_Header_" + iYear + ".sVoucherNo InvNo,";
                    strQuery = strQuery + "ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(mCurrency.fExchangeRate, 1) fExchangeRate,";

                    // The tax layout is chosen the same way as in the other branch.
                    if ((!string.IsNullOrEmpty(strCRT) || !string.IsNullOrEmpty(strIRT)) && !string.IsNullOrEmpty(strCSRT))
                    {
                        // An unmapped half of the CGST/SGST pair is read as a literal 0.
                        if (string.IsNullOrEmpty(strCRT)) strCRT = "0";
                        // Replacing an unmapped half with 0 makes both its rate and its Val amount
                        // the literal 0, because 0 contains no Input text to rename.
                        if (string.IsNullOrEmpty(strIRT)) strIRT = "0";
                        // IGST comes from strCSRT, CGST from strCRT and SGST from strIRT, each
                        // with its amount taken from the Val column.
                        strQuery = strQuery + "CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + strCRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + strIRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,";
                        strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) ELSE (CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2))) END as Rate,";
                        strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + strCRT + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,";

                        if (string.IsNullOrEmpty(strTxVal))
                        {
                            // The derived taxable value is in the line's own currency, and the
                            // outer query multiplies it by fExchangeRate. Rate 18.00 and amount
                            // 180.00 give 1000.00, which at rate 80 becomes 80000.00.
                            strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,";
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCSRT + ",0) + ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0) END) END as InvValue,";
                        }
                        else
                        {
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCSRT + ",0) + ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strCSRT + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,";
                        }
                    }
                    else if (!string.IsNullOrEmpty(strCSRT))
                    {
                        // IGST-only layout, the same as in the transaction-currency branch.
                        strQuery = strQuery + "CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,";
                        strQuery = strQuery + "CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) Rate,";
                        strQuery = strQuery + "CASE WHEN (CAST(ISNULL(" + strCSRT + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,";

                        if (string.IsNullOrEmpty(strTxVal))
                        {
                            // Derived IGST-only taxable value. A zero rate or zero amount gives 0.
                            strQuery = strQuery + "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,";
                            strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCSRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCSRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,";
                        }
                        else
                        {
                            strQuery = strQuery + "CASE WHEN (ISNULL(" + strCSRT + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCSRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                        }
                    }
                    else if (!string.IsNullOrEmpty(strCRT) && !string.IsNullOrEmpty(strIRT))
                    {
                        // Layout with only the CGST/SGST pair, with IGST fixed at zero.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + strCRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + strIRT.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,";
                        strQuery = strQuery + "CAST(ISNULL(" + strCRT + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ",0) as decimal(20, 2)) Rate,";
                        strQuery = strQuery + "CASE WHEN ((CAST(ISNULL(" + strCRT + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strIRT + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,";

                        if (string.IsNullOrEmpty(strTxVal))
                        {
                            // Derived taxable value from the summed pair of rates and amounts.
                            strQuery = strQuery + "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,";
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + strCRT + " as decimal(20, 2)) + cast(" + strIRT + " as decimal(20, 2))), 0) * NULLIF((+cast(" + strCRT.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + strIRT.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0)) END as InvValue,";
                        }
                        else
                        {
                            strQuery = strQuery + "CASE WHEN ((ISNULL(" + strCRT + ",0) + ISNULL(" + strIRT + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYear + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strCRT.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strIRT.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                        }
                    }
                    else
                    {
                        // Layout with no rate mapping, in which all tax values are zero.
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,";
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20, 2)) InvValue,";
                    }

                    // Cess rate and amount, or zeros, as before.
                    if (!string.IsNullOrEmpty(strCess))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strCess + ",0) as decimal(20, 2)) CessRate,CAST(ISNULL(" + strCess.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess, ";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess, ";
                    }

                    // The single-TaxableValue rule from the other branch applies here too.
                    if (!string.IsNullOrEmpty(strTxVal))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,";
                    }
                    else if (string.IsNullOrEmpty(strCSRT) && (string.IsNullOrEmpty(strCRT) || string.IsNullOrEmpty(strIRT)))
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20, 2)) TaxableValue, ";
                    }

                    // Round-off is read through its Val column, or is zero when unmapped.
                    if (!string.IsNullOrEmpty(strRndOff))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strRndOff.Replace("Input", "Val") + ", 0) as decimal(20, 2)) RoundOff,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) RoundOff,";
                    }

                    if (bRoundOff == true)
                    {
                        strQuery = strQuery + "1 bFooterRoundOff,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterRoundOff,";
                    }

                    // Other charges are read through their Val column, or are zero when unmapped.
                    if (!string.IsNullOrEmpty(strOthchg))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strOthchg.Replace("Input", "Val") + ", 0) as decimal(20, 2)) OtherCharges,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges,";
                    }

                    if (bOthChg == true)
                    {
                        strQuery = strQuery + "1 bFooterOthChg,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterOthChg,";
                    }

                    // Discount is read through its Val column, or is zero when unmapped.
                    if (!string.IsNullOrEmpty(strDis))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strDis.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Discount,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                    }

                    if (bDiscount == true)
                    {
                        strQuery = strQuery + "1 bFooterDiscount,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterDiscount,";
                    }

                    if (!string.IsNullOrEmpty(strCesNonAdVal))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CesNonAdVal,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) CesNonAdVal,";
                    }

                    if (bCesNonAdVal == true)
                    {
                        strQuery = strQuery + "1 bFooterCesNonAdVal,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterCesNonAdVal,";
                    }

                    // State cess rate as mapped, with its amount through the Val column.
                    if (!string.IsNullOrEmpty(strStateCesVal))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strStateCesVal + ",0) as decimal(20, 2)) StateCesRate,CAST(ISNULL(" + strStateCesVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesAmt,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,CAST(ISNULL(0,0) as decimal(20,2)) StateCesAmt,";
                    }

                    if (bStateCes == true)
                    {
                        strQuery = strQuery + "1 bFooterStateCes,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterStateCes,";
                    }

                    if (!string.IsNullOrEmpty(strStateCesAdvlAmt))
                    {
                        strQuery = strQuery + "CAST(ISNULL(" + strStateCesAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesNonAdvlAmt,";
                    }
                    else
                    {
                        strQuery = strQuery + "CAST(ISNULL(0,0) as decimal(20,2)) StateCesNonAdvlAmt,";
                    }

                    if (bStateCesNonAdvlAmt == true)
                    {
                        strQuery = strQuery + "1 bFooterStateCesNonAdvlAmt,";
                    }
                    else
                    {
                        strQuery = strQuery + "0 bFooterStateCesNonAdvlAmt,";
                    }


                    // Vehicle number from the header table, or empty when unmapped.
                    if (!string.IsNullOrEmpty(strEWayBillVehicleNo))
                    {
                        strQuery = strQuery + "ISNULL(theader." + strEWayBillVehicleNo + ",'') VehicleNo,";
                    }
                    else
                    {
                        strQuery = strQuery + "'' VehicleNo,";
                    }

                    // The unit choice is the same as in the other branch: base unit and base
                    // quantity with bReportUOM, and the entered unit otherwise.
                    if (objPrefernace.bReportUOM == true)
                    {
                        strQuery = strQuery + "ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,";
                        strQuery = strQuery + "ISNULL(CAST(ABS(tCore_Indta_" + iYear + ".fQuantityInBase) as decimal(20, 2)),0) Quantity";
                    }
                    else
                    {
                        strQuery = strQuery + "ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,";
                        strQuery = strQuery + "ISNULL(CAST(ABS(tCore_Indta_" + iYear + ".fQuantity) as decimal(20, 2)),0) Quantity";
                    }

                    // Joins as in the transaction-currency branch.
                    strQuery = strQuery + " FROM tCore_Header_" + iYear + "";
                    strQuery = strQuery + " JOIN tCore_Data_" + iYear + " ON tCore_Data_" + iYear + ".iHeaderId = tCore_Header_" + iYear + ".iHeaderId";
                    strQuery = strQuery + "  JOIN cCore_Vouchers_" + iYear + " ON cCore_Vouchers_" + iYear + ".iVoucherType = tCore_Header_" + iYear + ".iVoucherType";

                    strQuery = strQuery + " LEFT JOIN tCore_HeaderData" + iVoucherType + "_" + iYear + " theader ON theader.iHeaderId = tCore_Header_" + iYear + ".iHeaderId";
                    strQuery = strQuery + " LEFT JOIN tCore_Data" + iVoucherType + "_" + iYear + " tbody ON tbody.iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    strQuery = strQuery + " JOIN tCore_Indta_" + iYear + " ON tCore_Indta_" + iYear + ".iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    strQuery = strQuery + " LEFT JOIN tCore_IndtaBodyScreenData_" + iYear + " ON tCore_IndtaBodyScreenData_" + iYear + ".iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    strQuery = strQuery + " LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_" + iYear + ".iProduct";
                    strQuery = strQuery + " LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_" + iYear + ".iBookNo";
                    strQuery = strQuery + " LEFT JOIN mCore_Units on tCore_Indta_" + iYear + ".iUnit = mCore_Units.iMasterId";

                    // The footer screen table is joined only under this condition, so a mapping
                    // with iHBSFM 3 must not name it. Its columns would not resolve, the query
                    // would fail and the method would return null.
                    if (bOthChg || bDiscount || bCesNonAdVal || bStateCes || bStateCesNonAdvlAmt || bRoundOff)
                    {
                        strQuery = strQuery + " LEFT JOIN tCore_IndtaFooterScreenData_" + iYear + " on tCore_IndtaFooterScreenData_" + iYear + ".iHeaderId = tCore_Header_" + iYear + ".iHeaderId";
                    }

                    // The currency join is left, so lines without a currency row keep exchange
                    // rate 1.
                    strQuery = strQuery + " LEFT JOIN tCore_Data_FX_" + iYear + " mCurrency ON mCurrency.iBodyId = tCore_Data_" + iYear + ".iBodyId";

                    // Filters are the same as in the other branch.
                    strQuery = strQuery + " WHERE tCore_Header_" + iYear + ".iVoucherType = " + iVoucherType + " AND tCore_Header_" + iYear + ".sVoucherNo='" + strVoucherNo + "' ";
                    strQuery = strQuery + " AND tCore_Header_" + iYear + ".iAuth = 1 AND tCore_Header_" + iYear + ".bVersion = 0 AND tCore_Header_" + iYear + ".bSuspended = 0";
                    strQuery = strQuery + " AND (tCore_Data_" + iYear + ".iType = 0)";
                    strQuery = strQuery + " AND vmCore_Product.iTreeId = 0";
                    strQuery = strQuery + " AND vmCore_Account.iTreeId = 0";

                    // The grouping keys are the same as before, and here they also ensure that
                    // each converted sum uses one exchange rate.
                    strQuery = strQuery + " )a GROUP BY iHeaderId,VType,InvNo,HSN,Rate,IGST,CGST,SGST,CessRate,VehicleNo,FUnits,Units,fExchangeRate,";
                    strQuery = strQuery + "bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt";
                    if (!string.IsNullOrEmpty(strHeaderNFooter))
                    {
                        strQuery = strQuery + (strHeaderNFooter.Trim().StartsWith(",") ? strHeaderNFooter : "," + strHeaderNFooter);
                    }

                    // Same ordering as the other branch.
                    strQuery = strQuery + " ORDER BY HSN,Units";
                }

                // Only the first table of the result is returned. A null data set means the query
                // failed and is reported through strError.
                DataSet dsData = objBLReg.GetData(strQuery, ref strErrorMsg, iCompId);
                // GetData runs the query with the caller's iCompId, while the preferences were
                // read with the host's company id.
                if (dsData != null)
                {
                    // Only the first table is kept, and any further tables in the data set are
                    // dropped.
                    dtSrt = dsData.Tables[0];
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies - Query Error : " + strErrorMsg);
                    strError = strErrorMsg;
                    return null;
                }


            }
            catch (Exception e)
            {
                // Any exception is logged and its message handed back through strError, and the
                // method returns null.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies : " + e.Message);
                // strError receives only the exception message, and the log entry records only
                // that message too.
                strError = e.Message;
                // Setting null makes the final return report failure the same way as the early
                // returns.
                dtSrt = null;
            }
            // Reached with the query's table on success, or with null after an exception.
            return dtSrt;
        }
    }

}
