/*
 * Builds one SQL Server query, runs it and returns its rows as a DataTable. Each row is a voucher
 * body line of one voucher type, with party, GSTIN checks, place of supply, product, tax rates,
 * tax amounts, taxable value and invoice value. The inner query joins the per-year header and body
 * tables with the voucher type's own header and body tables, accounts, states, products and
 * exchange-rate rows, and it groups by every column it selects without aggregating. The outer
 * query reads that derived table, snaps or checks the rate and fills in a taxable value when the
 * inner one is zero. Tax columns come from the caller's field mappings when the voucher type is in
 * the list looked up for base types 1792, 6400 and 2048, and from the crt, srt, irt and csrt body
 * columns otherwise. The SELECT text in sbAllInvoices and the GROUP BY text in sInvoiceQry are
 * grown side by side and must stay in step; failures are logged and returned as null with strError
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.BL;
using System.IO;
using Focus.Common;
using DradeVel.DataStructs;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Data.SqlClient;
using System.Data.Odbc;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO.Compression;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Path = System.IO.Path;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns one row per grouped voucher line, or null when the query fails or throws, with
        /// the message in strError. sSEDate must be a complete SQL predicate because it is written
        /// straight after WHERE. sCustFilterQry, sCondition and sTbljoin are inserted verbatim, so
        /// filter fragments must begin with AND. sColumns adds extra inner SELECT columns and
        /// sColumnsGroupBy adds their GROUP BY entries. bSubLedger makes the party come from a
        /// subledger tag instead of the line's book account. If the data call returns a DataSet
        /// with no tables, the result is an empty DataTable rather than null.
        /// </summary>
        public DataTable Get3BCDNRInvoicesforOutwardSuppliesv17(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, ref string strError, bool bValidateGSTIN = false, int iShipAddIsASeperateMaster = 0, bool bReportUOM = true)
        {
            String ErrorStr = string.Empty;
            // Stays an empty table unless the query returns at least one table; on any failure the
            // method returns null instead.
            DataTable dt = new DataTable();

            try
            {
                String sQry = string.Empty;
                String sIGSTVal = string.Empty;
                String sCGSTVal = string.Empty;
                String sSGSTVal = string.Empty;
                String sCessVal = string.Empty;
                String sTaxableValue = string.Empty;
                String sInDtaJoin = string.Empty;
                // These three stay "NO" on the mapped-invoice path. Only the body-column path
                // overwrites them, through GetBodyFieldsPostAccountsValue. Their values are
                // spliced into the SQL as string literals.
                String sPostAccTaxAndOthers = "NO";
                String sPostProdTaxAndOthers = "NO";
                String sChargeIncludedVal = "NO";
                Boolean bIsComRoundOffQry = false;
                Boolean bIsComOtherChargesQry = false;
                Boolean bIsComInvDiscQry = false;
                Boolean bIsCesNonAdvalQry = false;
                Boolean bIsStateCessQry = false;
                Boolean bIsStateCesNonAdvalQry = false;
                String sIsComRoundOffQry = string.Empty;
                String sIsComOtherChargesQry = string.Empty;
                String sIsComInvDiscQry = string.Empty;
                String sAddCessValue = string.Empty;
                String sStateCessValue = string.Empty;
                String sAddCessNonAdvlValue = string.Empty;
                // Collects the GROUP BY entries for every non-aggregated column the branches below
                // add to the inner SELECT. SQL Server rejects a grouped query that selects a bare
                // column it does not group by, so each such addition has a partner appended here.
                // Each path adds at least tCore_Data_{year}.iSerialNo, so this is never empty when
                // it is appended.
                String sInvoiceQry = string.Empty;
                // Holds the whole statement. The outer SELECT list comes first, then the inner
                // derived table "a" with its joins, WHERE and GROUP BY, then the closing alias and
                // ORDER BY.
                StringBuilder sbAllInvoices = new StringBuilder();
                // Suffix of every per-year table name, such as tCore_Header_{year}. It is the {0}
                // argument of most AppendFormat calls below.
                int iYearID = GetiYearID.iYearID;
                string ErrorString = string.Empty;
                GSTEInvoice GSTEInvoice;
                // True keeps units on the product's default base unit with CNDNUnit 0. False
                // switches the body-column path to units from the line's CDUnits value through an
                // mGST_FUnits join, with CNDNUnit 1.
                bool bIsSplitNecessary = true;

                //for Credit & Debit Note
                if ((sBType == "CN-Purchase") || (sBType == "DN-Purchase"))
                {                    
                    iShipAddIsASeperateMaster = 0;
                }
                else
                {
                    // The e-invoice settings matter only when the company has one configured
                    // (iEnableInvoiceId above zero). Any lookup message goes to the shared
                    // ErrorString.
                    GSTEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref ErrorString);
                    if (GSTEInvoice.iEInvoiceId > 0)
                    {                                               
                        // All three must hold before units come from CDUnits: e-invoicing is set
                        // up, bReportUOM is false, and the voucher type has a CDUnits header or
                        // body field.
                        if (!bReportUOM)
                        {
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "CDUnits", 0, ref ErrorString))
                            {
                                bIsSplitNecessary = false;
                            }
                        }
                    }
                }
                string sShipAddIsASeperateMasterTableName=string.Empty;
                // The table name is looked up only for a positive tag number. Every later shipping
                // branch also requires the name to be non-empty, so a failed lookup turns shipping
                // columns and joins off.
                if (iShipAddIsASeperateMaster > 0)
                {
                    sShipAddIsASeperateMasterTableName = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref ErrorString);
                }

                // The comma list is passed to GetVTypesByBaseVType. The result decides, through
                // repeated membership tests of iVoucherType, between the mapped-invoice path and
                // the body-column path in both SELECT and joins.
                String sInvoiceTypes = "1792,6400,2048";
                List<IdNamePair> lstVTypes = objBLGen.GetVTypesByBaseVType(sInvoiceTypes, ref ErrorString, 0);
                // Membership here means tax, taxable and cess columns are read from the lstVMD
                // mappings rather than from the voucher's crt, srt, irt and csrt body columns.
                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Trims each mapping's parameter name so the exact string comparisons that
                    // follow still match names stored with surrounding spaces.
                    lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                    // crt and srt are collected together. Both lookups below index [0] of the
                    // filtered list only when it holds that entry, so a mapping list that holds
                    // crt but no srt, or srt but no crt, leaves the missing tax out.
                    List<GSTFieldsMapping> lstVMD_CRT = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    // Each of these lists holds only entries for one parameter name, so indexing
                    // [0] after a Count > 0 check reads the first mapping for that name and
                    // ignores any duplicates.
                    List<GSTFieldsMapping> lstVMD_IRT = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lstVMD_CSRT = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> lstVMD_TaxableVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> lstVMD_RoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> lstVMD_OtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> lstVMD_Discount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> lstVMD_CesNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> lstVMD_StateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> lstVMD_StateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    if (lstVMD_CRT.Count > 0)     //CGST
                    {
                        if (lstVMD_CRT.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstVMD_CRT.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            // The expression is table name, year and column joined with a dot. For
                            // example, table "T", year 3 and column "C" give "T3.C". That matches
                            // how the per-year tables are named in the joins.
                            sCGSTVal = lstVMD_CRT.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_CRT.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }

                        if (lstVMD_CRT.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstVMD_CRT.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            sSGSTVal = lstVMD_CRT.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_CRT.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }

                    if (lstVMD_IRT.Count > 0)     //IGST
                    {
                        // The IGST rate column is recorded only when the mapping names a column;
                        // an empty column leaves sIGSTVal blank, which later routes the query to a
                        // branch without IGST.
                        if (!string.IsNullOrEmpty(lstVMD_IRT.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            sIGSTVal = lstVMD_IRT.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_IRT.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        }
                    }

                    if (lstVMD_CSRT.Count > 0)     //Cess
                    {
                        if (!string.IsNullOrEmpty(lstVMD_CSRT.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            sCessVal = lstVMD_CSRT.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_CSRT.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }

                    if (lstVMD_TaxableVal.Count > 0)     //Taxable Value
                    {
                        if (!string.IsNullOrEmpty(lstVMD_TaxableVal.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            // When set, this taxable-value column replaces the value otherwise
                            // derived from rate and tax in the SELECT below.
                            sTaxableValue = lstVMD_TaxableVal.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_TaxableVal.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }

                    if (lstVMD_RoundOff.Count > 0)     //Round Off    
                    {
                        // Round off, other charges, discount and the cess variants are taken into
                        // account only when the mapping's iHBSFM is 3 or 4; any other placement
                        // leaves their strings blank.
                        if (lstVMD_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstVMD_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstVMD_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                sIsComRoundOffQry = lstVMD_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }
                            if (lstVMD_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4) // 4 - Footer
                            {
                                bIsComRoundOffQry = true;
                            }
                        }
                    }

                    if (lstVMD_OtherCharges.Count > 0)     //OtherCharges     
                    {
                        if (lstVMD_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstVMD_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstVMD_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {
                                sIsComOtherChargesQry = lstVMD_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }
                            if (lstVMD_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4) // 4 - Footer
                            {
                                bIsComOtherChargesQry = true;
                            }
                        }
                    }

                    if (lstVMD_Discount.Count > 0)     //Invoice Discount      
                    {
                        if (lstVMD_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstVMD_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstVMD_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                sIsComInvDiscQry = lstVMD_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            }
                            if (lstVMD_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4) // 4 - Footer
                            {
                                bIsComInvDiscQry = true;
                            }
                        }
                    }

                    if (lstVMD_CesNonAdVal.Count > 0)     // Additional Cess Non Advl. Value     
                    {
                        if (lstVMD_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstVMD_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstVMD_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                // This column is later added, as an amount column, to the Cess sum
                                // on the mapped-invoice path.
                                sAddCessValue = lstVMD_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }
                            if (lstVMD_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4) // 4 - Footer
                            {
                                bIsCesNonAdvalQry = true;
                            }
                        }
                    }

                    if (lstVMD_StateCes.Count > 0)     // State Cess     
                    {
                        if (lstVMD_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstVMD_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstVMD_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                // Both the state cess column and its amount form are later
                                // grouped, and the amount form is added into the Cess sum.
                                sStateCessValue = lstVMD_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }
                            if (lstVMD_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4) // 4 - Footer
                            {
                                bIsStateCessQry = true;
                            }
                        }
                    }

                    if (lstVMD_StateCesNonAdvlAmt.Count > 0)     // State Cess Non Advl. amount     
                    {
                        if (lstVMD_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstVMD_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstVMD_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                // Added later as an amount column to the Cess sum and to the GROUP
                                // BY list.
                                sAddCessNonAdvlValue = lstVMD_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearID.ToString() + "." + lstVMD_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }
                            if (lstVMD_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4) // 4 - Footer
                            {
                                bIsStateCesNonAdvalQry = true;
                            }
                        }
                    }
                }

                // Starts the outer SELECT over derived table "a". The adjustment reference columns
                // are constants except RefAdjNo, which repeats AdjInvNo when that is non-empty.
                sbAllInvoices.AppendFormat("SELECT 0 RefAdjVType,CASE WHEN (ISNULL(a.AdjInvNo,'') <> '') THEN a.AdjInvNo ELSE '' END as RefAdjNo,'' RefAdjVName,'' RefAdjDate,"
                                           , iYearID);

                // The business type string becomes the Document column as a SQL literal. Doubling
                // any single quote keeps the value one string literal; a null sBType becomes an
                // empty string.
                sbAllInvoices.AppendFormat("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,"                                           
                                           );
                // The outer query names the shipping columns only under the same condition that
                // adds them to the inner query, including GSTIN validation being off. The two
                // conditions must stay equivalent.
                if (!bValidateGSTIN && iShipAddIsASeperateMaster>0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterTableName))
                {
                    sbAllInvoices.AppendFormat("a.ShippingTagName,a.ShippingTagCode,"
                                                , iYearID);
                }

                // ValidateGSTIN is emitted by every inner branch as 1 or 0, so the outer query can
                // always read it.
                sbAllInvoices.AppendFormat("a.ValidateGSTIN,"
                                           , iYearID);

                // IsAdjInvFiled and ValidAdjustment are constant 1 in every row.
                sbAllInvoices.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,a.CVState,a.CViState,"
                                           , iYearID);

                // These note-type columns are produced by the inner query only when it emits the
                // note header columns. When iEnableCrDrBodyFldsQuery is positive for a non-list
                // voucher type, they must come from sColumns.
                sbAllInvoices.AppendFormat("a.iReverseCharge,a.ReverseCharge,a.iNoteSupplyType,a.NoteSupplyType,a.JsonNoteSupplyType,"
                                           , iYearID);

                sbAllInvoices.AppendFormat("a.TypeofPurchase,a.Product,a.HSN,a.Units,a.FUnits,a.ProdType,a.ProdCategory,a.EComProduct,a.EcomTIN,"
                                           , iYearID);

                sbAllInvoices.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,"
                                           , iYearID);

                // InclusiveTax, PlaceofSupply and the validity flags come from whichever inner
                // branch ran; the outer query does not alter them.
                sbAllInvoices.AppendFormat("a.iPlaceofSupply,a.PlaceofSupply, a.ValidPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,"
                                           , iYearID);

                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)     //For Credit & Debit Note
                {
                    // On the mapped-invoice path the Rate is IGSTRate when that is positive, else
                    // CGSTRate plus SGSTRate, rounded to two places. ValidRate flags it as 1 only
                    // when it falls in the listed slab set. For example, 2.5 + 2.5 gives 5.00,
                    // which is listed, so ValidRate is 1; 4 + 4 gives 8.00, which is not listed,
                    // so ValidRate is 0.
                    sbAllInvoices.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // On the body-column path a CGST plus SGST sum is snapped to a slab, and
                    // ValidRate is always 1. For example, 0.05 + 0.05 gives 0.10 and stays 0.10;
                    // 1.5 + 1.5 gives 3, which falls in (2, 4) and becomes 3.00. 9 + 9 gives 18,
                    // which matches no range, so it falls to ROUND(9) + ROUND(9) = 18.00. WHEN
                    // tests run in order, so the first range that matches wins.
                    sbAllInvoices.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }

                // Null tax amounts become 0.00, so the outer columns never carry NULL for CGST,
                // SGST, IGST or Cess.
                sbAllInvoices.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,"
                                            , iYearID);
                // A positive inner TaxableValue is kept. Otherwise it is rebuilt as 100 / rate *
                // tax. For example, IGSTRate 18 and IGST 90 give 100 / 18 * 90 = 500.00; CGST and
                // SGST rates 9 + 9 with tax 45 + 45 also give 500.00. NULLIF turns a zero rate or
                // tax into NULL, and the outer ISNULL then yields 0 instead of a divide-by-zero
                // error.
                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,"
                                            , iYearID);
                sbAllInvoices.AppendFormat("a.FiledDate,a.BusinessType,a.TypeofTaxpayers,a.URType,a.PreGST, 1 iStatus "
                                           , iYearID);
                // Opens the derived table that is closed later by " )a ", which is why the outer
                // columns are all read as a.Column.
                sbAllInvoices.AppendFormat(" FROM ("
                                           );

                // Voucher name, type, number and date appear in the fixed GROUP BY below. The date
                // is reformatted by dbo.fGST_GetDateMonth from the header's iDate.
                sbAllInvoices.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,"
                                            , iYearID);

                // With GSTIN validation, the party name and GSTIN come from the voucher type's own
                // header table (theader), not from the account. ValidGSTIN is 1 only when that
                // GSTIN is non-empty.
                if (bValidateGSTIN)
                {
                    sbAllInvoices.AppendFormat("1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,"
                    , iYearID);
                }
                else
                {

                    // The shipping branch here and the shipping join further down test the same
                    // condition; changing one without the other would leave shipAcct unbound.
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterTableName))
                    {
                        sbAllInvoices.Append("0 ValidateGSTIN,ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                        // When the shipping master code is 'NA', GSTIN and its check use the book
                        // account; otherwise they use the shipping master. ValidGSTIN is 1 for
                        // business type 0, or type 2 with taxpayer type 8 or 14, when a GSTIN
                        // exists, and 1 for types 1 or 2 when none exists. Any other type gets ''.
                        sbAllInvoices.AppendFormat("bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", iYearID);
                    }
                    else
                    {                        
                        sbAllInvoices.Append("0 ValidateGSTIN,'' ShippingTagName,'' ShippingTagCode,");
                        // Without a shipping master, the same GSTIN check runs on the book account
                        // alone. Here business type 3 is also in the group that is valid only with
                        // an empty GSTIN. The blank ShippingTagName and ShippingTagCode keep the
                        // inner column set the same as in the shipping branch.
                        sbAllInvoices.AppendFormat("bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearID);
                    }
                }

                // A null taxpayer type reads as 0, the same default used by the ValidGSTIN tests.
                sbAllInvoices.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,"
                                            , iYearID);

                // Skipping this block leaves out the adjustment, note type, reason and
                // place-of-supply columns. The outer SELECT still reads a.AdjInvNo,
                // a.NoteSupplyType, a.ReasonIssueNote and a.PlaceofSupply, so in this case they
                // have to be supplied through sColumns.
                if (iEnableCrDrBodyFldsQuery > 0 && (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0))     //For Credit & Debit Note
                {
                    // We will not do anything here
                }
                else
                {
                    // Adjustment fields are constants here: blank references, ValidAdjInvNo 1,
                    // AdjInvValue 0.00 and PreGST 'N'.
                    sbAllInvoices.AppendFormat("'' AdjInvVt,'' AdjInvNo,1 ValidAdjInvNo,'' AdjInvDate,CAST(0 as decimal(20,2)) AdjInvValue,'N' PreGST,"
                                            , iYearID);

                    // SupplyNoteType 1 to 9 maps to a display name in NoteSupplyType and a short
                    // code in JsonNoteSupplyType; 0 or null gives '' in both. Because the first
                    // matching WHEN wins, value 9 yields 'ISSIGST'.
                    sbAllInvoices.AppendFormat("ISNULL(theader.SupplyNoteType,0) iNoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'Regular' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZ supplies with payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZ supplies without payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'Deemed Exp' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'Intra-State supplies attracting IGST' ELSE '' END as NoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'R' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DE' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'ISSIGST' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'B2CS' ELSE '' END as JsonNoteSupplyType,"
                                            , iYearID);

                    // A null or 0 ReasonForIssuingNote yields 'Sales Return'. Values 1 to 5 have
                    // named reasons, and anything else becomes 'Others'.
                    sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,"
                                            , iYearID);

                    if (bValidateGSTIN)
                    {
                        // The vState join further down uses GSTINState in this same mode, so the
                        // TIN read here belongs to the header's GSTIN state. ValidPlaceofSupply is
                        // 1 only when both the header state and its TIN are positive; an empty TIN
                        // counts as 0.
                        sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,"
                                                        , iYearID);
                    }
                    else
                    {
                        // Without GSTIN validation, the header's PlaceofSupply drives both this
                        // text and the vState join, and those two must name the same header field.
                        sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,"
                                                        , iYearID);

                    }
                }

                // The party's own state comes from the book account's GSTStateName through the
                // vAcctState join. An empty or null TIN gives CViState 0.
                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,"
                                                        , iYearID);

                // Only the high byte of the voucher type decides the document nature. For example,
                // 4099 & 0xff00 = 4096 gives 'Credit Note'; 3840 gives 'Debit Note', 4864 gives
                // 'Refund Voucher', and any other byte gives ''.
                sbAllInvoices.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,"
                                                        , iYearID);

                // CASE takes the first matching WHEN, so the base types 1792, 6400 and 2048 get
                // 'D' along with 3840. 4096 gives 'C' and 4864 gives 'R'.
                sbAllInvoices.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,"
                                                        , iYearID);

                // The line counts as having an invoice value when the absolute sum of mAmount2 in
                // its group is above zero; a negative amount also passes because of ABS.
                sbAllInvoices.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,"
                                                        , iYearID);

                sbAllInvoices.AppendFormat(""
                                                        , iYearID);

                // Mapped-invoice path: product details come from vmCore_Product, joined through
                // tCore_Indta, and InclusiveTax is always 0.
                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)     //For Credit & Debit Note
                {
                    sbAllInvoices.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,"
                                                    , iYearID);
                    // When HSN-based item typing is on, an HSN starting with "99" makes the line a
                    // Service (CHARINDEX = 1 tests the prefix). For example, "998314" gives
                    // Service and "8471" gives Goods; an empty HSN gives Goods.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sbAllInvoices.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,"
                                                        , iYearID);
                    }
                    else
                    {
                        // Otherwise only iProductType 1 gives Service; any other value, including
                        // null, gives Goods.
                        sbAllInvoices.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,"
                                                                , iYearID);
                    }
                    // ProductCategory null or 0 reads as 'Normal'. Values 1 to 5 map to the named
                    // categories, and other values give ''. CNDNUnit is always 0 on this path.
                    sbAllInvoices.AppendFormat("0 CNDNUnit,CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,"
                                                    , iYearID);

                    // Section 9(5) tagging appears only for sales notes with the preference on.
                    // Because the flag is then selected bare, it is also added to the GROUP BY
                    // list.
                    if (objPref.bEnableSectionNineFive && ((sBType == "CN-Sales") || (sBType == "DN-Sales")))
                    {
                        sbAllInvoices.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        sInvoiceQry += string.Format(",vmCore_Product.EComProduct");
                    }
                    else
                    {
                        sbAllInvoices.Append("'NA' EComProduct,");
                    }
                    // FUnits is the product's default base unit name and Units is that name passed
                    // through dbo.fGST_GetFUnits; neither depends on bIsSplitNecessary on this
                    // path.
                    sbAllInvoices.AppendFormat("ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,"
                                                        , iYearID);

                    // Product category 4 alone marks a line as reverse charge, with 2/'Y'; every
                    // other category gives 1/'N'.
                    sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,"
                                                    , iYearID);

                    //////////////// TypeofPurchase AS PER ITC - 04 API INTEGRATION IN GSTR-2
                    if ((sBType == "CN-Purchase") || (sBType == "DN-Purchase"))
                    {
                        // A null TypeofPurchase gives ''. Values 0 to 5 map to the listed labels,
                        // and any other value falls to the Section 17(5) label.
                        sbAllInvoices.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, "
                                                        , iYearID);

                        // The body's TypeofPurchase is selected bare above, so it must also be
                        // grouped.
                        sInvoiceQry += string.Format(",tbody.TypeofPurchase");
                    }
                    else
                    {
                        sbAllInvoices.AppendFormat("'' TypeofPurchase,", iYearID);
                    }

                    // When true, mapped tax amounts are read as stored. When false, each amount is
                    // multiplied by the line's exchange rate, or by 1 when no FX row exists, while
                    // rates stay unscaled.
                    if (objPref.bReportTransCurrency)
                    {
                        // This branch requires IGST and at least one of CGST or SGST to be mapped.
                        // The branches after it handle IGST only, CGST and SGST both, and neither,
                        // in that order.
                        if ((!string.IsNullOrEmpty(sCGSTVal) || !string.IsNullOrEmpty(sSGSTVal)) && !string.IsNullOrEmpty(sIGSTVal))
                        {
                            // The amount column is the mapped rate column with "Input" replaced by
                            // "Val". For example, "X3.AInput" becomes "X3.AVal". Rates are
                            // selected bare, so they are grouped below.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTVal + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTVal + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYearID);

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // With no taxable column mapped, the value is derived from tax. It
                                // uses IGST when that rate is positive, else CGST plus SGST. For
                                // example, rate 18 and amount 180 give 100 / 18 * 180 = 1000.00. A
                                // zero rate sum gives 0 through NULLIF and ISNULL.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(" + sIGSTVal + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearID);

                                // InvValue is the line's absolute mAmount2 when all three rates
                                // are zero. Otherwise it is the absolute tax plus the derived
                                // taxable value; for example, 180 + 1000 = 1180.00. mAmount2 may
                                // appear bare because the fixed GROUP BY lists it.
                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTVal + ",0) + ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTVal + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearID);
                            }
                            else
                            {
                                // With a taxable column mapped, InvValue is the absolute tax plus
                                // that taxable amount, still falling back to mAmount2 when every
                                // rate is zero.
                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTVal + ",0) + ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTVal + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearID);
                            }
                            // The GROUP BY list receives each rate column and each amount column
                            // selected bare above.
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sIGSTVal + ",0),ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0),ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)");
                        }
                        else if (!string.IsNullOrEmpty(sIGSTVal))
                        {
                            // IGST-only mapping: the CGST and SGST rate and amount columns are
                            // constant zeros, so the outer Rate uses IGSTRate.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbAllInvoices.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearID);

                                // A zero IGST rate makes InvValue the absolute line amount;
                                // otherwise it is IGST plus the value derived from it.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(" + sIGSTVal + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(" + sIGSTVal + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sIGSTVal + ",0),ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)");
                        }
                        else if (!string.IsNullOrEmpty(sCGSTVal) && !string.IsNullOrEmpty(sSGSTVal))
                        {
                            // CGST and SGST both mapped and IGST not: the IGST columns are
                            // constant zeros, so the outer Rate becomes CGSTRate plus SGSTRate.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbAllInvoices.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearID);

                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0),ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)");
                        }
                        else
                        {
                            // With no usable tax mapping, every rate and tax is zero, and InvValue
                            // is the absolute line amount.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYearID);
                            sbAllInvoices.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", iYearID);
                        }

                        // TaxableValue comes from here when a taxable column is mapped. When none
                        // of taxable, CGST, SGST or IGST is mapped, it is the zero constant below;
                        // the other cases emitted it in the branches above.
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearID);

                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)");
                        }
                        else if (string.IsNullOrEmpty(sCGSTVal) && string.IsNullOrEmpty(sSGSTVal) && string.IsNullOrEmpty(sIGSTVal) && string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYearID);
                        }

                        // Cess Calculation

                        List<string> lstCessSum = new List<string>();
                        // The CessRate column is emitted on both sides of this test, so the outer
                        // query can rely on it. Only a mapped cess adds its amount to the Cess
                        // sum.
                        if (!string.IsNullOrEmpty(sCessVal))
                        {
                            lstCessSum.Add("CAST(ISNULL(" + sCessVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbAllInvoices.Append("CAST(ISNULL(" + sCessVal + ",0) as decimal(20,2)) CessRate,");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sCessVal + ",0),ISNULL(" + sCessVal.Replace("Input", "Val") + ",0)");
                        }
                        else
                        {
                            sbAllInvoices.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sAddCessValue))
                        {
                            lstCessSum.Add("CAST(ISNULL(" + sAddCessValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sAddCessValue.Replace("Input", "Val") + ",0)");
                        }

                        if (!string.IsNullOrEmpty(sStateCessValue))
                        {
                            lstCessSum.Add("CAST(ISNULL(" + sStateCessValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sStateCessValue + ",0),ISNULL(" + sStateCessValue.Replace("Input", "Val") + ",0)");
                        }

                        if (!string.IsNullOrEmpty(sAddCessNonAdvlValue))
                        {
                            lstCessSum.Add("CAST(ISNULL(" + sAddCessNonAdvlValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sAddCessNonAdvlValue.Replace("Input", "Val") + ",0)");
                        }

                        // The collected amounts are summed into one Cess column. For example, a
                        // mapped cess plus a state cess give "(CAST(...) + CAST(...)) Cess". With
                        // nothing collected, Cess is a zero constant. Cess ends the mapped column
                        // run without a trailing comma, which the comma logic after these paths
                        // relies on.
                        if (lstCessSum.Count > 0)
                        {
                            string sCessSumString = "(" + string.Join(" + ", lstCessSum) + ")";
                            sbAllInvoices.AppendFormat("{0} Cess ", sCessSumString);
                        }
                        else
                        {
                            sbAllInvoices.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }

                        // The exchange rate is grouped on both sides of the currency test.
                        sInvoiceQry = sInvoiceQry + string.Format(",mCurrency.fExchangeRate");
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(sCGSTVal) || !string.IsNullOrEmpty(sSGSTVal)) && !string.IsNullOrEmpty(sIGSTVal))
                        {
                            // Same layout as the unscaled branch, but every tax amount is
                            // multiplied by ISNULL(fExchangeRate, 1). For example, a rate of 2
                            // turns a stored 50 into IGST 100.00.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTVal + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTVal + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYearID);

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // Only amounts are scaled; rate sums are not. With exchange rate
                                // 2, rate 18 and stored amount 90, the value is 100 / 18 * 180 =
                                // 1000.00.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(" + sIGSTVal + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearID);

                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTVal + ",0) + ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTVal + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearID);
                            }
                            else
                            {
                                // The mapped taxable amount is scaled by the same exchange rate
                                // before being added to the tax, so both parts of InvValue share
                                // one scale.
                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTVal + ",0) + ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTVal + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearID);
                            }
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sIGSTVal + ",0),ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0),ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)");
                        }
                        else if (!string.IsNullOrEmpty(sIGSTVal))
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbAllInvoices.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearID);

                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(" + sIGSTVal + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(" + sIGSTVal + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sIGSTVal + ",0),ISNULL(" + sIGSTVal.Replace("Input", "Val") + ",0)");
                        }
                        else if (!string.IsNullOrEmpty(sCGSTVal) && !string.IsNullOrEmpty(sSGSTVal))
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbAllInvoices.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearID);

                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTVal + ",0) + ISNULL(" + sSGSTVal + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0),ISNULL(" + sCGSTVal.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTVal.Replace("Input", "Val") + ",0)");
                        }
                        else
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYearID);
                            sbAllInvoices.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", iYearID);
                        }

                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearID);

                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)");
                        }
                        else if (string.IsNullOrEmpty(sCGSTVal) && string.IsNullOrEmpty(sSGSTVal) && string.IsNullOrEmpty(sIGSTVal) && string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbAllInvoices.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYearID);
                        }

                        // Cess Calculation

                        List<string> lstCessSum = new List<string>();
                        // Every cess component in this branch is multiplied by the exchange rate
                        // before summing; the CessRate column itself stays unscaled.
                        if (!string.IsNullOrEmpty(sCessVal))
                        {
                            lstCessSum.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbAllInvoices.Append("CAST(ISNULL(" + sCessVal + ",0) as decimal(20,2)) CessRate,");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sCessVal + ",0),ISNULL(" + sCessVal.Replace("Input", "Val") + ",0)");
                        }
                        else
                        {
                            sbAllInvoices.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sAddCessValue))
                        {
                            lstCessSum.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sAddCessValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sAddCessValue.Replace("Input", "Val") + ",0)");
                        }

                        if (!string.IsNullOrEmpty(sStateCessValue))
                        {
                            lstCessSum.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sStateCessValue + ",0),ISNULL(" + sStateCessValue.Replace("Input", "Val") + ",0)");
                        }

                        if (!string.IsNullOrEmpty(sAddCessNonAdvlValue))
                        {
                            lstCessSum.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sAddCessNonAdvlValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInvoiceQry = sInvoiceQry + string.Format(",ISNULL(" + sAddCessNonAdvlValue.Replace("Input", "Val") + ",0)");
                        }

                        if (lstCessSum.Count > 0)
                        {
                            string sCessSumString = "(" + string.Join(" + ", lstCessSum) + ")";
                            sbAllInvoices.AppendFormat("{0} Cess ", sCessSumString);
                        }
                        else
                        {
                            sbAllInvoices.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }

                        sInvoiceQry = sInvoiceQry + string.Format(",mCurrency.fExchangeRate");
                    }

                    // Grouping by the body serial number keeps two lines of a voucher apart even
                    // when all other grouped values are equal.
                    sInvoiceQry += string.Format(",tCore_Data_{0}.iSerialNo", iYearID);

                    StringBuilder sbInDtaJoin = new StringBuilder();
                    // The screen-data joins are added only on the mapped-invoice path: body data
                    // per body row and footer data per header row. They are written after the
                    // per-voucher tables in the FROM clause.
                    sbInDtaJoin.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                    sbInDtaJoin.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                    sInDtaJoin = sbInDtaJoin.ToString();
                }
                else //For Tax Sales, Purchase, Journals, Payments and Receipts
                {

                    // Body-column path: taxes come from the voucher type's own body table columns
                    // irt, crt, srt and csrt. The blank branch mirrors the one for the header
                    // columns and, like it, drops those columns when iEnableCrDrBodyFldsQuery is
                    // positive.
                    if (iEnableCrDrBodyFldsQuery > 0 && (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0))     //For Credit & Debit Note
                    {
                        // We will not do anything here
                    }
                    else
                    {
                        // When true, the line base is the exchange-rate row's mFxAmount2 and taxes
                        // are read as stored. When false, the base is mAmount2 and each tax is
                        // scaled by the exchange rate, so base and tax stay on the same scale in
                        // each branch.
                        if (objPref.bReportTransCurrency)
                        {
                            // InclusiveTax here is the header's own flag (null gives 0). It
                            // decides below whether rates and taxable value treat the line amount
                            // as tax-inclusive.
                            sbAllInvoices.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,",
                                                            iYearID);

                            if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                sbAllInvoices.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,"
                                                            , iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,"
                                                            , iYearID);
                            }
                            sbAllInvoices.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,"
                                                       , iYearID);

                            sbAllInvoices.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                            if (objPref.bEnableSectionNineFive && ((sBType == "CN-Sales") || (sBType == "DN-Sales")))
                            {
                                sbAllInvoices.Append("CASE WHEN (ISNULL(bItem.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                                sInvoiceQry += string.Format(",bItem.EComProduct");
                            }
                            else
                            {
                                sbAllInvoices.Append("'NA' EComProduct,");
                            }

                            // The unit source must agree with the bItemUnits join, which is added
                            // only when bIsSplitNecessary is false.
                            if (bIsSplitNecessary)
                            {
                                sbAllInvoices.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,"
                                                            , iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,"
                                                            , iYearID);
                            }

                            //////////////// TypeofPurchase AS PER ITC - 04 API INTEGRATION IN GSTR-2
                            if ((sBType == "CN-Purchase") || (sBType == "DN-Purchase"))
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, "
                                                            , iYearID);

                                sInvoiceQry += string.Format(",tbody.TypeofPurchase");
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("'' TypeofPurchase,", iYearID);
                            }


                            string sInvPostAccountsValue = string.Empty;
                            string sInvPostProdValue = string.Empty;
                            string sInvPostProdValueQry = string.Empty;
                            // Fills the three YES/NO flags for this voucher type.
                            // sPostProdTaxAndOthers steers the IGST rate, sPostAccTaxAndOthers the
                            // CGST and SGST rates, and sChargeIncludedVal the cess rate and the
                            // gross amount.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sPostAccTaxAndOthers, ref sPostProdTaxAndOthers, ref sChargeIncludedVal, ref ErrorStr);

                            if (sChargeIncludedVal == "YES")
                            {
                                // With charges included, the line's cess is added into the gross
                                // amount used by the non-default inclusive rate formulas.
                                sInvPostProdValueQry = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }

                            //Over Ride
                            if (sPostAccTaxAndOthers == "NO" && sPostProdTaxAndOthers == "NO")
                            {
                                // sInvPostAccountsValue becomes "NO" only when both flags are
                                // "NO". Only then does the TaxableValue below subtract taxes from
                                // an inclusive amount; otherwise it stays empty.
                                sInvPostAccountsValue = sPostAccTaxAndOthers;
                            }


                            // if tbody.GSTRate gets Zero while doing Record Edit in Journal Voucher.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref ErrorStr))
                            {
                                // When irt is positive, a positive GSTRate is taken directly,
                                // otherwise the rate is computed. Exclusive lines use 100 * irt /
                                // amount; for example, 90 on 500 gives 18.000. Inclusive lines
                                // with flag NO use irt / (amount - irt - csrt) * 100; for example,
                                // 590 with irt 90 gives 18.000. Other inclusive lines divide by
                                // amount + crt + srt + irt (+csrt) - irt - csrt. A zero irt gives
                                // IGSTRate 0.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostProdTaxAndOthers + "' = 'NO' OR '" + sPostProdTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearID);
                                // When irt is zero or less, a positive GSTRate is split in half
                                // for CGST. For example, GSTRate 18 gives CGSTRate 9.000 and
                                // SGSTRate 9.000. Otherwise crt is turned into a rate the same
                                // way, with crt, srt and csrt all removed from an inclusive
                                // amount.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearID);
                                // GSTRate is read bare in these rate expressions, so it is grouped
                                // as well.
                                sInvoiceQry += string.Format(",tbody.GSTRate");
                            }
                            else
                            {
                                // Without a GSTRate field, every rate is computed from amounts.
                                // For example, an exclusive line of 500 with irt 90 gives IGSTRate
                                // 18.000 and CGSTRate 0.000, because crt is zero. A zero amount
                                // becomes NULL through NULLIF, and the result falls back to 0.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostProdTaxAndOthers + "' = 'NO' OR '" + sPostProdTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearID);
                            }
                            // The cess rate uses the same exclusive and inclusive rules. The
                            // inclusive case with charges not included removes irt, crt, srt and
                            // csrt from the line amount before dividing.
                            sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0)  ELSE (CASE WHEN ('" + sChargeIncludedVal + "' = 'NO' OR '" + sChargeIncludedVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearID);
                            // InvValue is the absolute summed base amount. TaxableValue subtracts
                            // crt, srt, irt and csrt only for inclusive lines with
                            // sInvPostAccountsValue "NO"; for example, 590 - 90 = 500.00.
                            // Otherwise sInvPostProdValue is empty here, so it equals the summed
                            // amount.
                            sbAllInvoices.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sInvPostAccountsValue + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sInvPostProdValue + ") END),0) as decimal(20,2)) TaxableValue,", iYearID);
                            // Cess is summed while CGST, SGST and IGST are selected bare; the bare
                            // amounts are grouped further down.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ",
                                                          iYearID);

                            // These product and header columns are selected bare above, so they
                            // are grouped here. The unit column grouped must match the unit source
                            // chosen by bIsSplitNecessary.
                            sInvoiceQry += string.Format(",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode");
                            if (bIsSplitNecessary)
                            {
                                sInvoiceQry += string.Format(",bItem.iDefaultBaseUnitName");
                            }
                            else
                            {
                                sInvoiceQry += string.Format(",bItemUnits.sName");
                            }
                            sInvoiceQry += string.Format(",mCurrency.fExchangeRate,mCurrency.mFxAmount2");
                        }
                        else
                        {
                            // Same column layout as the unscaled branch; the differences are the
                            // base amount, tCore_Data's mAmount2, and taxes scaled by the exchange
                            // rate in every expression that follows.
                            sbAllInvoices.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,",
                                                            iYearID);

                            if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                sbAllInvoices.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,"
                                                                , iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,"
                                                            , iYearID);
                            }

                            sbAllInvoices.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,"
                                                            , iYearID);

                            sbAllInvoices.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                            if (objPref.bEnableSectionNineFive && ((sBType == "CN-Sales") || (sBType == "DN-Sales")))
                            {
                                sbAllInvoices.Append("CASE WHEN (ISNULL(bItem.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                                sInvoiceQry += string.Format(",bItem.EComProduct");
                            }
                            else
                            {
                                sbAllInvoices.Append("'NA' EComProduct,");
                            }

                            if (bIsSplitNecessary)
                            {
                                sbAllInvoices.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,"
                                                            , iYearID);
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,"
                                                            , iYearID);
                            }

                            //////////////// TypeofPurchase AS PER ITC - 04 API INTEGRATION IN GSTR-2
                            if ((sBType == "CN-Purchase") || (sBType == "DN-Purchase"))
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, "
                                                            , iYearID);

                                sInvoiceQry += string.Format(",tbody.TypeofPurchase");
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("'' TypeofPurchase,", iYearID);
                            }

                            string sInvPostAccountsValue = string.Empty;
                            string sInvPostProdValue = string.Empty;
                            string sInvPostProdValueQry = string.Empty;
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sPostAccTaxAndOthers, ref sPostProdTaxAndOthers, ref sChargeIncludedVal, ref ErrorStr);

                            if (sChargeIncludedVal == "YES")
                            {
                                // On this branch the included cess is scaled by the exchange rate,
                                // matching the scaled taxes it is added to.
                                sInvPostProdValueQry = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }

                            //Over Ride
                            if (sPostAccTaxAndOthers == "NO" && sPostProdTaxAndOthers == "NO")
                            {
                                sInvPostAccountsValue = sPostAccTaxAndOthers;
                            }


                            // if tbody.GSTRate gets Zero while doing Record Edit in Journal Voucher.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref ErrorStr))
                            {
                                // Same IGST rate rules as the unscaled branch, but irt is scaled
                                // before comparison with mAmount2. For example, irt 2.25 at
                                // exchange rate 80 is 180, and 180 on a base of 1000 gives 18.000.
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostProdTaxAndOthers + "' = 'NO' OR '" + sPostProdTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearID);
                                sInvoiceQry += string.Format(",tbody.GSTRate");
                            }
                            else
                            {
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostProdTaxAndOthers + "' = 'NO' OR '" + sPostProdTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearID);
                                sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccTaxAndOthers + "' = 'NO' OR '" + sPostAccTaxAndOthers + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearID);
                            }
                            sbAllInvoices.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sChargeIncludedVal + "' = 'NO' OR '" + sChargeIncludedVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInvPostProdValueQry + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearID);
                            // TaxableValue here subtracts the scaled taxes from the base amount.
                            // For example, base 944 with irt 1.80 at exchange rate 80 gives 944 -
                            // 144 = 800.00.
                            sbAllInvoices.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sInvPostAccountsValue + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sInvPostProdValue + ") END),0) as decimal(20,2)) TaxableValue,", iYearID);
                            // Each tax amount is scaled by the line's exchange rate, or by 1 when
                            // no FX row exists, before rounding to two places.
                            sbAllInvoices.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ",
                                                          iYearID);
                            sInvoiceQry += string.Format(",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode");
                            if (bIsSplitNecessary)
                            {
                                sInvoiceQry += string.Format(",bItem.iDefaultBaseUnitName");
                            }
                            else
                            {
                                sInvoiceQry += string.Format(",bItemUnits.sName");
                            }
                            sInvoiceQry += string.Format(",mCurrency.fExchangeRate");
                        }
                    }

                    // Both currency branches, and the blank branch, reach these GROUP BY
                    // additions, so the serial number and the four body tax columns are always
                    // grouped on this path.
                    sInvoiceQry += string.Format(",tCore_Data_{0}.iSerialNo", iYearID);
                    sInvoiceQry += string.Format(",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)");
                }

                // Extra caller columns are appended with a trailing comma, because the
                // BusinessType column always follows.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    // The caller's column text is inserted as given, after the last generated
                    // column.
                    sbAllInvoices.AppendFormat("" + sColumns.Substring(0) + ",", System.Array.Empty<object>());
                }
                else if (iEnableCrDrBodyFldsQuery <= 0 || lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // This comma is appended even when sColumns is blank, because the BusinessType
                    // column always follows. The body-fields query for other voucher types adds no
                    // Cess column, and the list already ends with a comma there.
                    sbAllInvoices.AppendFormat(",", System.Array.Empty<object>());
                }

                // BusinessTypes 0 gives B2B, 1 gives B2C, 2 gives EXP, and anything else gives
                // IMP. URType distinguishes only 0 (B2B) and 1 (B2CL), and is '' otherwise.
                sbAllInvoices.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ",
                                           iYearID);

                sbAllInvoices.AppendFormat(" ");
                // The inner FROM starts from the per-year header table. Every other table is
                // joined to its header or body ids.
                sbAllInvoices.AppendFormat(" FROM tCore_Header_{0}",
                                           iYearID);

                // An inner join, so only headers that have body rows appear.
                sbAllInvoices.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);

                sbAllInvoices.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType",
                                           iYearID);

                // The voucher type's own header and body tables are named by type and year. For
                // example, type 4097 in year 5 gives tCore_HeaderData4097_5 and tCore_Data4097_5.
                // Both are left joins, so their columns read as NULL when no row exists.
                sbAllInvoices.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);

                sbAllInvoices.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);

                // The screen-data joins exist only when the mapped-invoice path built them.
                if (!string.IsNullOrEmpty(sInDtaJoin))
                {
                    sbAllInvoices.AppendFormat("" + sInDtaJoin + "", System.Array.Empty<object>());
                }

                // Subledger mode reads the party from tag column iTag50 of the line's tags.
                // Otherwise the party is the line's iBookNo account. Either way it is aliased
                // bookac, which all the GSTIN, state and business-type columns read.
                if (bSubLedger)
                {
                    sbAllInvoices.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);

                    sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearID, 50);
                }
                else
                {
                    sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearID);
                }

                // vAcct is the line's iCode account, shown as SalesPurAccount.
                sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearID);

                if (iEnableCrDrBodyFldsQuery > 0 && (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0))     //For Credit & Debit Note
                {
                    // We will not do anything here
                }
                else
                {
                    // This join must use the same header field as the PlaceofSupply columns
                    // selected earlier, GSTINState in validation mode and PlaceofSupply otherwise.
                    if (bValidateGSTIN)
                    {
                        sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                    }
                    else
                    {
                        sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                    }
                }

                // Resolves the party's GST state for the CVState and CViState columns.
                sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");

                sbAllInvoices.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId",
                                           iYearID);

                // Product joins go through tCore_Indta. A line without an inventory row keeps NULL
                // product columns, which the tree filter below still admits through ISNULL.
                sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct",
                                           iYearID);

                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0)            //For Credit & Debit Note
                {
                    // Body-column path only: bItem is the body table's Item. The added condition
                    // drops lines whose item has a nonzero iTreeId, while a missing item still
                    // passes.
                    sbAllInvoices.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");

                    sCondition += " AND ISNULL(bItem.iTreeId, 0) = 0 ";

                    if (!bIsSplitNecessary)
                    {
                        // Joined only when units come from CDUnits, matching the bItemUnits.sName
                        // columns selected and grouped on this path.
                        sbAllInvoices.AppendFormat(" LEFT JOIN mGST_FUnits bItemUnits ON bItemUnits.iUId = tbody.CDUnits",
                                                   iYearID);
                    }
                }

                // The FX row supplies fExchangeRate and mFxAmount2. A missing row gives NULL,
                // which the scaled expressions replace with 1.
                sbAllInvoices.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId",
                                           iYearID);

                if (iShipAddIsASeperateMaster>0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterTableName))
                {
                    // The shipping master is found through tag column iTag{N}, where N is
                    // iShipAddIsASeperateMaster, and the looked-up table name with the year
                    // suffix. Lines whose shipping master has a nonzero iTreeId are dropped.
                    sbAllInvoices.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);
                    sbAllInvoices.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearID, sShipAddIsASeperateMasterTableName, iShipAddIsASeperateMaster);
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                sbAllInvoices.AppendFormat(" ");


                // Caller joins go after all generated joins, so they may refer to any alias above.
                sbAllInvoices.AppendFormat(" " + sTbljoin + " ");
                // The date predicate opens the WHERE clause and is followed by the exact voucher
                // type. Every fragment that follows must therefore begin with AND.
                sbAllInvoices.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}"
                                           , sSEDate, iYearID, iVoucherType);

                ErrorString = string.Empty;
                if (!objBLPref.IsReturnsEnabled(iCompId, ref ErrorString))
                {
                    // When returns are off, bits 4 to 7 of iGSTFlag must read 0 or 6. For example,
                    // flag 0x65 gives 0x60 / 16 = 6 and is kept; 0x25 gives 2 and is dropped. A
                    // null flag counts as 0.
                    sbAllInvoices.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))",
                                               iYearID);
                }

                // Only lines with iAuthStatus 1, on headers with bVersion 0 and bSuspended 0, are
                // read.
                sbAllInvoices.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0",
                                                    iYearID);

                sbAllInvoices.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearID);

                // ISNULL lets rows with no product, book account or sales account through, while
                // any that resolve to a nonzero iTreeId are excluded.
                sbAllInvoices.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0");
                sbAllInvoices.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");
                sbAllInvoices.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0");

                if (((sBType == "CN-Sales") || (sBType == "DN-Sales")) && (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0))        //For Credit & Debit Note - Sales
                {
                    // Sales notes on the body-column path drop lines with a nonzero OtherCharges
                    // value, but only when the voucher type has that field; without it,
                    // tbody.OtherCharges would not exist.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref ErrorString))
                    {
                        sbAllInvoices.AppendFormat(" AND (ISNULL(tbody.OtherCharges, 0) = 0) ");
                    }
                }

                // The custom filter and then sCondition, which now includes the item and shipping
                // tree filters added above, are appended after the fixed conditions.
                sbAllInvoices.AppendFormat(" " + sCustFilterQry + "");

                sbAllInvoices.AppendFormat(" " + sCondition + "");

                // The fixed grouping keys are line amount, voucher name, type, number and date.
                // Because mAmount2 is a key, it can be selected bare in the InvValue fallbacks.
                sbAllInvoices.AppendFormat(" GROUP BY tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate "
                                                        , iYearID);

                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // A leading comma is added when the caller's GROUP BY text lacks one, so
                    // either form joins onto the fixed keys.
                    sbAllInvoices.AppendFormat((sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "");
                }

                // The accumulated list from the chosen path is joined with the same leading-comma
                // rule; it is never empty, because each path adds the body serial number.
                sbAllInvoices.AppendFormat((sInvoiceQry.Trim().StartsWith(",") ? sInvoiceQry : "," + sInvoiceQry) + "");

                // These party columns match the three CustomerVendor and GSTIN branches of the
                // inner SELECT, and must change together with them.
                if (bValidateGSTIN)
                {
                    sbAllInvoices.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterTableName))
                    {
                        sbAllInvoices.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode");
                    }
                    else
                    {
                        sbAllInvoices.AppendFormat(",bookac.sName,bookac.GSTIN");
                    }
                    
                }

                // Book account, sales account and product columns used by the inner SELECT are
                // grouped here on every path.
                sbAllInvoices.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,"
                                            );
                sbAllInvoices.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN,"
                                            );

                // The list ends with SupplyNoteType without a comma; the optional block after it
                // adds its own leading comma.
                sbAllInvoices.Append("theader.SupplyNoteType");

                if (iEnableCrDrBodyFldsQuery > 0 && (lstVTypes.Where(x => x.ID == iVoucherType).Count() <= 0))     //For Credit & Debit Note
                {
                    // We will not do anything here
                }
                else
                {
                    // Groups the place-of-supply and header columns used on the same condition as
                    // the earlier note and place-of-supply SELECT block, using GSTINState or
                    // PlaceofSupply to match that block.
                    if (bValidateGSTIN)
                    {
                        sbAllInvoices.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    }
                    else
                    {
                        sbAllInvoices.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                    }
                }

                // Closes the derived table under alias a, which the outer column list reads.
                sbAllInvoices.AppendFormat(" )a "
                                            );

                // Sorting uses the outer PlaceofSupply text, so rows with an empty place of supply
                // sort first.
                sbAllInvoices.AppendFormat(" ORDER BY PlaceofSupply");

                sQry = sbAllInvoices.ToString();

                // Runs the finished statement for the company. A null DataSet is treated as
                // failure, with the reason in ErrorString.
                DataSet dsChallanb2b = objBLReg.GetData(sQry, ref ErrorString, iCompId);
                if (dsChallanb2b != null)
                {
                    if (dsChallanb2b.Tables.Count > 0)
                    {
                        // Only the first table of the DataSet is returned; a DataSet without
                        // tables leaves dt empty.
                        dt = dsChallanb2b.Tables[0];
                    }
                }
                else
                {
                    // The query error is written with a timestamp to the log file, copied to
                    // strError, and null is returned.
                    Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BCDNRInvoicesforOutwardSuppliesv17 - Query Error : " + ErrorString);
                    strError = ErrorString;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged the same way, and
                // its message is returned through strError with a null result.
                Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BCDNRInvoicesforOutwardSuppliesv17 : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
            // Reached only when the data call returned a DataSet, whether or not it held a table.
            return dt;
        }
    }
}
