/*
 * Builds one SQL Server query that lists credit and debit note lines of a single voucher type,
 * runs it, and returns the rows as a DataTable. Whether iVoucherType is among the types derived
 * from base types 1792, 6400 and 2048 picks one of two paths. One path reads tax columns named by
 * the caller's field mapping; the other reads the fixed body columns irt, crt, srt and csrt of the
 * voucher's own data table. Both paths build an inner grouped SELECT, aliased a, with a matching
 * GROUP BY list kept in sProdCond. An outer SELECT then derives Rate, ValidRate and a fallback
 * TaxableValue, and failures are logged and returned as null with strError set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.DatabaseFactory;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Conn;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using FControls;
using System.Transactions;
using TelsaRix.Schema;
using Focus.GSTN.API;
using System.Security.AccessControl;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.BL;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Focus.Masters;
using Focus.Masters.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        /// <summary>
        /// sSEDate, sCustFilterQry, sCondition, sColumns and sColumnsGroupBy are spliced into the
        /// SQL as raw text. sSEDate must be a complete boolean predicate, and sCustFilterQry and
        /// sCondition must be empty or begin with AND. Non-aggregated parts of sColumns need
        /// matching entries in sColumnsGroupBy. The lstVMD entries get their sParameterName trimmed
        /// in place, so the caller's objects change. The result is null on any failure, and
        /// strError is written only on those failure paths.
        /// </summary>
        public DataTable GetGSTR4CDNRInvoicesforInwardOutwardSuppliesv17(int iCompId, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD,
                    string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns,
                    string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, bool bReportUOM, ref string strError, bool bValidateGSTIN = false, int iShipAddIsASeperateMaster = 0)
        {
            // Collects error text from every helper call below. It reaches the caller's strError
            // only when GetData returns null or an exception is caught, so a helper error on its
            // own does not stop the method.
            string strError1 = string.Empty;
            // Returned as it is when the query yields a DataSet with no tables, so a caller can
            // get an empty table rather than null.
            DataTable dtTable = new DataTable();
            string sSQLCmdText;
            try
            {                
                // sProdCond accumulates the extra GROUP BY expressions. Every non-aggregated
                // expression added to the inner SELECT on either path must be mirrored here,
                // because the inner query aggregates with SUM and SQL Server rejects ungrouped
                // columns.
                string sProdCond = string.Empty;
                // Extra joins used only on the mapped-column path; it stays empty on the
                // body-column path and is then skipped at the join stage.
                string sProdJoin = string.Empty;

                // Fully qualified column references (table name plus year suffix, a dot, then the
                // column) for the mapped CGST, SGST and IGST rates and the taxable value. Empty
                // means the field is not mapped, and the matching branch below falls back to zero
                // columns.
                string sCrt = string.Empty;
                string sSrt = string.Empty;
                string sIgst = string.Empty;
                string sTxval = string.Empty;

                // Mapped cess and round-off columns, built the same way as the tax columns above.
                string sCvt = string.Empty;
                string sRoundoff = string.Empty;

                // Posting flags filled by GetBodyFieldsPostAccountsValue on the body-column path.
                // Their default "NO" is what the SQL CASE tests see if the call leaves them
                // unchanged, and they are pasted into the query as quoted literals.
                string sOtherChg2 = "NO";
                string sDebitTax = "NO";
                string sCreditTax = "NO";

                // Receives the whole statement in order: outer SELECT list, inner SELECT list,
                // joins, WHERE, GROUP BY, then the closing alias and ORDER BY. Each append relies
                // on the previous one ending with the right separator.
                StringBuilder strSqlCmdText = new StringBuilder();
                // Year id read once and used as the suffix of every core table name. For example,
                // with 3 the query reads tCore_Header_3 and tCore_Data_3.
                int iyearid = GetiYearID.iYearID;

                // Purchase notes never use the separate shipping master. For them the shipping
                // table lookup, the shipAcct join, its columns and its GROUP BY entries are all
                // left out.
                if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    iShipAddIsASeperateMaster = 0;

                // Stays empty when no shipping master is configured or the lookup returns nothing.
                // Every later shipping check tests both iShipAddIsASeperateMaster and this name,
                // so an empty name turns the whole shipping join off.
                string sShipAddTableName = string.Empty;
                if (iShipAddIsASeperateMaster > 0)
                    sShipAddTableName = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref strError1);

                // Voucher types whose base type is 1792, 6400 or 2048. Membership of iVoucherType
                // in this list is tested again at each path split below: SELECT columns, header
                // joins, product joins, filters and GROUP BY. All those tests must agree for the
                // generated SQL to hang together.
                List<IdNamePair> lstBaseTypes = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref strError1, 0);
                // Headers Fields are available only in CN,1792,6400  Debit Note and Credit Note Vouchers
                if (lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Trims every parameter name in place so the exact-match lookups that follow
                    // ignore stray spaces; this changes the caller's mapping objects.
                    lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                    // One filtered list per GST field. Only their counts are used, as guards
                    // before the first matching entry is read, so a field mapped more than once
                    // counts only its first mapping.
                    List<GSTFieldsMapping> lstColumns = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> lstColumns_irt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lstColumns_csrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> lstColumns_txVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> lstColumns_RF = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    // crt and srt share one guard but are then checked separately, so one of them
                    // can stay empty. The combined branch and the CGST+SGST branch further down
                    // each need both to be non-empty.
                    if (lstColumns.Count > 0)
                    {
                        // Builds table + year + "." + column; for instance table T_, year 3 and
                        // column C give T_3.C. An entry with an empty column name leaves sCrt
                        // empty.
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "crt").Select(x => x.sColumn).FirstOrDefault()))
                            sCrt = lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iyearid + "." + lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;

                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "srt").Select(x => x.sColumn).FirstOrDefault()))
                            sSrt = lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iyearid + "." + lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }

                    if (lstColumns_irt.Count > 0)
                    {
                        // Indexing [0] is covered by the Count check above. An empty sColumn
                        // leaves sIgst empty, so IGST is treated as unmapped.
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                            sIgst = lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iyearid + "." + lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }

                    if (lstColumns_csrt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                            sCvt = lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iyearid + "." + lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }

                    // A mapped txval makes the query read the taxable amount directly instead of
                    // back-computing it from tax and rate. The round-off mapping below follows the
                    // same pattern.
                    if (lstColumns_txVal.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                            sTxval = lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iyearid + "." + lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }

                    if (lstColumns_RF.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            sRoundoff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iyearid + "." + lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                    }
                }

                // Outer SELECT over the derived table a. The reference-adjustment columns are
                // constant placeholders, with RefAdjNo repeating AdjInvNo. The Document column
                // that follows carries sBType as a literal: null becomes an empty string and
                // single quotes are doubled, so the value stays inside the quotes.
                strSqlCmdText.AppendFormat("SELECT 0 RefAdjVType,a.AdjInvNo RefAdjNo,'' RefAdjVName,'' RefAdjDate,", iyearid);

                // Common Fields

                strSqlCmdText.AppendFormat("'" + (sBType ?? "").Replace("'", "''") + "' Document," +
                        "a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", iyearid);

                // Shipping tag columns are pulled through only under the same two-part condition
                // used for the shipping join.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                {
                    strSqlCmdText.AppendFormat("a.ShippingTagName,a.ShippingTagCode,");
                }

                // Pulled through only when bValidateGSTIN is set, which is when the inner query
                // fills it with a constant 1.
                if (bValidateGSTIN)
                    strSqlCmdText.AppendFormat("a.ValidateGSTIN,");

                // Both flags are the constant 1 for every row this query returns.
                strSqlCmdText.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,");
                strSqlCmdText.AppendFormat("a.iReverseCharge,a.ReverseCharge,a.iNoteSupplyType,a.NoteSupplyType,a.JsonNoteSupplyType,");

                // Product, unit and purchase-type columns come from whichever path filled them:
                // vmCore_Product on the mapped path, bItem on the body path.
                strSqlCmdText.AppendFormat("a.Product,a.ProductCode,a.Quantity,a.HSN,a.TypeofPurchase,a.ProdType,a.ProdCategory,a.Units,a.FUnits,", iyearid);

                strSqlCmdText.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.PlaceofSupply, " +
                    "a.ValidPlaceofSupply,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,",
                    iyearid);

                // InclusiveTax is the constant 0 on the mapped-column path and the voucher header
                // flag on the body-column path.
                strSqlCmdText.AppendFormat("a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,a.CVState,a.CViState,");

                // Rate is the IGST rate when positive, otherwise CGST plus SGST, added at three
                // decimals and then rounded to two, so 0.125 + 0.125 gives 0.25. On this
                // mapped-column path ValidRate is 1 only when the rate matches one of the listed
                // values. For example, 2.5 + 2.5 = 5.00 gives 1, while 2.4 + 2.4 = 4.80 gives 0.
                if (lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    strSqlCmdText.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE " +
                    "CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate," +
                    "CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + " +
                    "CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // On the body-column path a CGST+SGST total is snapped to a band instead of
                    // being validated, so ValidRate is always 1. CASE takes the first matching
                    // WHEN: 0.05+0.05 = 0.10 stays 0.10, 0.13+0.13 = 0.26 becomes 0.25, and
                    // 2.5+2.5 = 5.00 stays 5.00. A total of 9+9 = 18, or 0, misses every band and
                    // falls to the ELSE, which rounds each half to a whole number and adds them. A
                    // positive IGST rate is used as is.
                    strSqlCmdText.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 " +
                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 " +
                    "ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");

                }

                // Tax amounts are taken with NULL read as 0 and rounded to two decimals for
                // output.
                strSqlCmdText.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) " +
                    "as decimal(20,2)) Cess,", iyearid);

                // Uses a's TaxableValue when positive; otherwise rebuilds it as 100 / rate * tax.
                // For example, IGST rate 18 and IGST 90 give 100/18*90 = 500. NULLIF turns a zero
                // rate or zero tax into NULL so the division yields NULL instead of an error, and
                // ISNULL then reports 0. ABS makes credit and debit signs alike.
                strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN " +
                                                "ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * " +
                                                        "NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) " +
                                    "ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * " +
                                                "NULLIF((+cast(a.CGST as decimal(20,5)) + " +
                                                    "cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) " +
                                    "END) END as TaxableValue," +
                    "a.RoundOff,a.BusinessType,a.TypeofTaxpayers,a.URType,a.InwardSupplyType,a.PreGST, 1 iStatus ", iyearid);

                // Opens the inner grouped query whose columns the outer SELECT reads through alias
                // a. Everything up to the closing ")a" belongs to it.
                strSqlCmdText.AppendFormat(" FROM (");

                // InvDate is the integer voucher date converted by fGST_IntToDate and formatted
                // with CONVERT style 105, which is dd-mm-yyyy.
                strSqlCmdText.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo," +
                 "(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", iyearid);

                // Party identity has three sources. With bValidateGSTIN it is the header's own
                // VendorName and GSTIN; with a shipping master it is the shipping account's GSTIN
                // unless that code is 'NA'; otherwise it is the book account. Each branch's
                // columns reappear in the matching GROUP BY branch near the end, so the two must
                // change together.
                if (bValidateGSTIN)
                {
                    // The header supplies the vendor identity here, so the shipping tag columns
                    // are blank constants that keep the column set fixed.
                    strSqlCmdText.Append("'' ShippingTagName,'' ShippingTagCode,");

                    // In this mode ValidGSTIN only checks that a GSTIN was entered on the header.
                    strSqlCmdText.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN," +
                        "CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iyearid);
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                    {
                        strSqlCmdText.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");

                        // When the shipping account code is 'NA' the book account's GSTIN is used,
                        // otherwise the shipping account's. ValidGSTIN requires a GSTIN for
                        // BusinessTypes 0, or for 2 with TypeofTaxpayers 8 or 14, and requires it
                        // to be blank for other BusinessTypes 1 or 2. Any other BusinessTypes
                        // gives ''. For example, BusinessTypes 2 with TypeofTaxpayers 5 and no
                        // GSTIN gives 1.
                        strSqlCmdText.AppendFormat(" bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE " +
                            "WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN " +
                            "(CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 " +
                            "AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN " +
                            "(CASE " +
                                "WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\t" +
                            "WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) " +
                            "ELSE '' END) " +
                            "ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 " +
                            "AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN " +
                            "(CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) " +
                            "WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) " +
                            "ELSE '' END) END as ValidGSTIN,", iyearid);
                    }
                    else
                    {
                        // No shipping master: the shipping tag columns are blank constants.
                        strSqlCmdText.Append("'' ShippingTagName,'' ShippingTagCode,");

                        // Applies the same ValidGSTIN rule to the book account, except that
                        // BusinessTypes 3 also falls in the must-be-blank group. ValidateGSTIN is
                        // selected as a constant 0.
                        strSqlCmdText.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN," +
                        "CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN " +
                            "(CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 " +
                            "OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) " +
                            "ELSE '' END as ValidGSTIN,", iyearid);
                    }
                }

                strSqlCmdText.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,", iyearid);

                // CVState is the place-of-supply text from fGST_GetPOS for the book account's
                // state TIN, and is produced only when the account has a state. CViState is that
                // TIN as a number, with an empty TIN read as 0.
                strSqlCmdText.AppendFormat(" CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE " +
                    "ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", iyearid);
                                
                // The empty branch is taken only for body-column vouchers with
                // iEnableCrDrBodyFldsQuery set. The same condition guards the vState join and the
                // header GROUP BY entries below, so all three must stay identical. When skipped,
                // the outer SELECT still reads a.AdjInvNo, a.NoteSupplyType, a.ReasonIssueNote,
                // a.PlaceofSupply and similar columns, so they must then arrive through sColumns.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                }
                else
                {
                    // Header Fields are only applicable for CN,1792,6400 Credit Note and Debit Note Vouchers
                    strSqlCmdText.AppendFormat("'' AdjInvVt,'' AdjInvNo,1 ValidAdjInvNo,'' AdjInvDate,CAST(0 as decimal(20,2)) AdjInvValue,'N' PreGST,", iyearid);

                    // Maps the numeric SupplyNoteType to a display name and to a short code. A
                    // missing header row or an unlisted code gives '' for both. For example, 4
                    // gives 'EXPWP' in both columns, while 6 gives 'SEZ supplies with payment' and
                    // 'SEWP'.
                    strSqlCmdText.AppendFormat("ISNULL(theader.SupplyNoteType,0) iNoteSupplyType,"+
                        "CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'Regular' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZ supplies with payment' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZ supplies without payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'Deemed Exp' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'Intra-State supplies attracting IGST' ELSE '' END as NoteSupplyType,"+
                        "CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'R' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEWP' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DE' " +
                            "WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'ISSIGST' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'B2CS' ELSE '' END as JsonNoteSupplyType,", iyearid);

                    // ReasonForIssuingNote codes 0 to 5 map to fixed texts. NULL is read as 0, so
                    // a note with no reason shows 'Sales Return', and any other code shows
                    // 'Others'.
                    strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN " +
                        "'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' " +
                        "WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' " +
                        "ELSE 'Others' END as ReasonIssueNote,", iyearid);

                    // Place of supply comes from the header's GSTINState when bValidateGSTIN is
                    // set and from its PlaceofSupply otherwise; the vState join and GROUP BY
                    // entries switch on the same flag. TIN 36 gets a fixed label before
                    // fGST_GetPOS is consulted. ValidPlaceofSupply needs both a state on the
                    // header and a positive TIN.
                    if (bValidateGSTIN)
                        strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.GSTINState,0) > 0) THEN " +
                            "dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS " +
                            "iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iyearid);
                    else
                        strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN " +
                            "dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS " +
                            "iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iyearid);
                }

                // iVoucherType & 0xff00 keeps only bits 8 to 15. For example, 3845 & 0xff00 = 3840
                // gives 'Debit Note', and 4100 & 0xff00 = 4096 gives 'Credit Note'; anything else
                // gives ''.
                strSqlCmdText.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' " +
                     "WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' " +
                     "ELSE '' END as NatureofDocument,", iyearid);

                // DocType lists 1792, 6400 and 2048 in both the debit and the credit WHEN. CASE
                // takes the first match, so those values always come out as 'Debit Note'; for
                // example, 1795 & 0xff00 = 1792 matches the first WHEN.
                strSqlCmdText.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'Debit Note' " +
                     "WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' " +
                     "ELSE '' END as DocType,", iyearid);

                // 1 when the grouped line amounts add up to something non-zero. Because SUM runs
                // over ABS, opposite signs cannot cancel out.
                strSqlCmdText.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iyearid);

                // Mapped-column path. Product data comes from the inventory line (tCore_Indta to
                // vmCore_Product), and tax values come from the columns resolved from lstVMD.
                if (lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    strSqlCmdText.AppendFormat("0 InclusiveTax," +
                        "ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iyearid);

                    // With HSN-based item typing, an HSN/SAC code starting with 99 (CHARINDEX
                    // returns 1) is shown as Service. Otherwise the product's iProductType
                    // decides, and only 1 means Service. The body-column path below uses the same
                    // rule on bItem.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        strSqlCmdText.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iyearid);
                    }
                    else
                    {
                        strSqlCmdText.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iyearid);
                    }

                    // A NULL or 0 category shows 'Normal'. Categories 1 to 5 have fixed labels,
                    // and any other value gives ''.
                    strSqlCmdText.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN " +
                        "'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) " +
                        "THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iyearid);

                    // Reverse charge is derived only from product category 4: 2/'Y' for it and
                    // 1/'N' for everything else.
                    strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge," +
                        "CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,", iyearid);

                    // bReportUOM switches both the unit and the absolute quantity to the product's
                    // base unit. The GROUP BY additions near the end of this path switch on the
                    // same flag and must match.
                    if (bReportUOM)
                    {
                        strSqlCmdText.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units," +
                        "ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iyearid);
                    }
                    else
                    {
                        strSqlCmdText.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units," +
                        "ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iyearid);
                    }

                    // Only purchase notes read TypeofPurchase from the voucher body. A NULL shows
                    // '', codes 0 to 5 have labels, and any other code falls to the ELSE label.
                    // Its raw column joins sProdCond so the CASE can sit beside the SUMs.
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        strSqlCmdText.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' " +
                            "WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' " +
                            "WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' " +
                            "WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' " +
                            "WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' " +
                            "WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' " +
                            "WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' " +
                            "ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iyearid);

                        sProdCond += ",tbody.TypeofPurchase";
                    }
                    else
                    {
                        strSqlCmdText.AppendFormat("'' TypeofPurchase,", iyearid);
                    }

                    // Tax columns are chosen by which mappings exist: all of CGST, SGST and IGST;
                    // IGST alone; CGST with SGST; or none (all zeros). In each case the mapped
                    // column is the rate, and the same name with every "Input" replaced by "Val",
                    // table part included, is the amount. That amount is multiplied by the line's
                    // exchange rate, which is taken as 1 when there is no FX row.
                    if ((!string.IsNullOrEmpty(sCrt) &&
                       !string.IsNullOrEmpty(sSrt)) && !string.IsNullOrEmpty(sIgst))
                    {
                        strSqlCmdText.AppendFormat("CAST(ISNULL(" + sIgst + ",0) as decimal(20,2)) IGSTRate," +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIgst.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) CGSTRate," +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrt.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST," +
                            "CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) SGSTRate," +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrt.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iyearid);

                        if (string.IsNullOrEmpty(sTxval))
                        {
                            // With no mapped taxable column, the taxable value is back-computed as
                            // 100 / rate * tax: IGST rate 18 and IGST 90 at exchange rate 1 give
                            // 500. When the IGST rate is zero, the CGST+SGST rates and amounts are
                            // used instead; 9+9 and 45+45 also give 500. A zero rate or amount
                            // becomes NULL through NULLIF, and the result becomes 0.
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sIgst + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIgst + ") as decimal(20, 2))), 0) * " +
                                                        "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIgst.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                           "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + " +
                                                        "cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * " +
                                                "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ") as decimal(20, 2)) + " +
                                                "cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) " +
                                        "END as TaxableValue,", iyearid);

                            // InvValue is the tax plus the back-computed taxable value, for
                            // example 90 + 500 = 590. When every mapped rate is zero, the line's
                            // absolute mAmount2 is used as is.
                            strSqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sIgst + ",0) + ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), " +
                                            "0)) ELSE (CASE WHEN (ISNULL(" + sIgst + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIgst.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                                            "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIgst.Replace("Input", "Val") +
                                                    ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                            "ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                                            "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * " +
                                                "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") +
                                                ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) " +
                                            "END) END as InvValue,", iyearid);
                        }
                        else
                        {
                            // With a mapped taxable column, InvValue is the tax plus that taxable
                            // amount at the exchange rate, for example 90 + 500 = 590. A line with
                            // all rates zero again falls back to its absolute mAmount2.
                            strSqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sIgst + ",0) + ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), " +
                                            "0)) ELSE (CASE WHEN (ISNULL(" + sIgst + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIgst.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxval.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) " +
                                            "ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxval.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) " +
                                            "END) END as InvValue,", iyearid);
                        }

                        // Every rate and amount column read outside an aggregate in this branch is
                        // added to the GROUP BY with the same ISNULL wrapping.
                        sProdCond = sProdCond + ",ISNULL(" + sIgst + ",0),ISNULL(" + sCrt + ",0),ISNULL(" + sSrt + ",0),ISNULL(" + sIgst.Replace("Input", "Val") + ",0)," +
                                                "ISNULL(" + sCrt.Replace("Input", "Val") + ",0),ISNULL(" + sSrt.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIgst))
                    {
                        // IGST-only mapping: the CGST and SGST columns are fixed zeros. The
                        // taxable and invoice values use the IGST rate alone, with the same
                        // back-computation and zero-rate fallback as above.
                        strSqlCmdText.AppendFormat("CAST(ISNULL(" + sIgst + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIgst.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iyearid);

                        if (string.IsNullOrEmpty(sTxval))
                        {
                            strSqlCmdText.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIgst + ") as decimal(20, 2))), 0) * " +
                                                "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIgst.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iyearid);

                            // Invoice value is the IGST amount plus the back-computed taxable
                            // value, or the absolute line amount when the IGST rate is zero.
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sIgst + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * " +
                                "ABS(ISNULL(" + sIgst.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIgst + ") as decimal(20, 2))), 0) * " +
                                "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIgst.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) " +
                                "END as InvValue,", iyearid);
                        }
                        else
                        {
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sIgst + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * " +
                                "ABS(ISNULL(" + sIgst.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxval.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) " +
                                "END as InvValue,", iyearid);
                        }

                        // Only the IGST rate and amount columns are grouped for this mapping.
                        sProdCond = sProdCond + ",ISNULL(" + sIgst + ",0),ISNULL(" + sIgst.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sCrt) && !string.IsNullOrEmpty(sSrt))
                    {
                        // CGST+SGST mapping: the IGST columns are fixed zeros, and the combined
                        // rate drives the back-computation. For example, rates 6+6 = 12 and
                        // amounts 60+60 = 120 give a taxable value of 100/12*120 = 1000 and an
                        // invoice value of 1120.
                        strSqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) CGSTRate," +
                           "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrt.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) SGSTRate," +
                           "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrt.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iyearid);

                        if (string.IsNullOrEmpty(sTxval))
                        {
                            strSqlCmdText.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * " +
                                                "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ") as decimal(20, 2)) + " +
                                                "cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iyearid);

                            strSqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                              "ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                                                            "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * " +
                                                                "NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ") as decimal(20, 2)) + " +
                                                                "cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) " +
                                                "END as InvValue,", iyearid);
                        }
                        else
                        {
                            strSqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                              "ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxval.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) " +
                                                "END as InvValue,", iyearid);
                        }

                        // Only the CGST and SGST rate and amount columns are grouped for this
                        // mapping.
                        sProdCond = sProdCond + ",ISNULL(" + sCrt + ",0),ISNULL(" + sSrt + ",0),ISNULL(" + sCrt.Replace("Input", "Val") + ",0),ISNULL(" + sSrt.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // No tax mapping at all: every rate and amount column is a zero constant,
                        // and nothing is added to the GROUP BY.
                        strSqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iyearid);
                    }

                    // Exactly one TaxableValue column leaves this path. It is the back-computed
                    // one above when rates are mapped but txval is not, the mapped txval here, or
                    // a zero when nothing is mapped.
                    if (!string.IsNullOrEmpty(sTxval))
                    {
                        strSqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxval.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iyearid);
                        // The converted taxable column is read outside SUM, so it is grouped as
                        // well.
                        sProdCond = sProdCond + ",ISNULL(" + sTxval.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sCrt) && string.IsNullOrEmpty(sSrt) && string.IsNullOrEmpty(sIgst) && string.IsNullOrEmpty(sTxval))
                    {
                        strSqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iyearid);
                    }

                    // Round-off follows the same rule: the mapped "Val" column at the exchange
                    // rate, or a zero constant when it is not mapped.
                    if (!string.IsNullOrEmpty(sRoundoff))
                    {
                        strSqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundoff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,", iyearid);
                        sProdCond = sProdCond + ",ISNULL(" + sRoundoff.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strSqlCmdText.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                    }

                    // Cess uses the mapped rate column and its "Val" counterpart like the GST
                    // columns. It ends without a trailing comma; the separator comes when sColumns
                    // is appended.
                    if (!string.IsNullOrEmpty(sCvt))
                    {
                        strSqlCmdText.AppendFormat("CAST(ISNULL(" + sCvt + ",0) as decimal(20,2)) CessRate," +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCvt.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess ", iyearid);
                        sProdCond = sProdCond + ",ISNULL(" + sCvt + ",0),ISNULL(" + sCvt.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strSqlCmdText.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess ", iyearid);
                    }

                    // Keeps the quantity and unit columns in the GROUP BY in step with the
                    // bReportUOM choice made for the SELECT.
                    if (bReportUOM)
                    {
                        sProdCond = sProdCond + string.Format(",tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName", iyearid);
                    }
                    else
                    {
                        sProdCond = sProdCond + string.Format(",tCore_Indta_{0}.fQuantity,mCore_Units.sName", iyearid);
                    }
                    
                    // The exchange rate is grouped because the amount expressions multiply by it
                    // outside SUM. Grouping by iSerialNo keeps each voucher line in its own group.
                    sProdCond = sProdCond + ",mCurrency.fExchangeRate";

                    sProdCond = sProdCond + string.Format(",tCore_Data_{0}.iSerialNo", iyearid);

                    // Joins this year's line-level and footer-level screen data tables, so mapped
                    // columns qualified with one of these table names resolve. Both are LEFT
                    // JOINs, so lines without screen data still appear, with NULLs read as 0.
                    sProdJoin = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iyearid);
                    sProdJoin = sProdJoin + string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iyearid);
                }
                else
                {
                    // Body-column path. When iEnableCrDrBodyFldsQuery is set nothing is built
                    // here, and the tax and product columns must come from sColumns; the tbody tax
                    // columns are still grouped below.
                    if (iEnableCrDrBodyFldsQuery > 0)
                    {
                    }
                    else
                    {
                        // Product data comes from the item referenced in the voucher body (bItem),
                        // and InclusiveTax comes from the voucher header, defaulting to 0.
                        strSqlCmdText.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iyearid);

                        if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                        {
                            strSqlCmdText.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iyearid);
                        }
                        else
                        {
                            strSqlCmdText.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iyearid);
                        }

                        strSqlCmdText.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) " +
                            "THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) " +
                            "THEN 'Nil' ELSE '' END as ProdCategory,", iyearid);

                        strSqlCmdText.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                        // Units always use the item's base unit on this path, while Quantity,
                        // TypeofPurchase and RoundOff below are fixed placeholders.
                        strSqlCmdText.AppendFormat("ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,", iyearid);

                        strSqlCmdText.AppendFormat("'' TypeofPurchase,CAST(0 as decimal(20, 2)) Quantity,CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff, ", iyearid);

                        // sWithOMCondn enables tax subtraction for inclusive-tax vouchers when
                        // TaxableValue is computed further down. sOMVal is appended to that
                        // expression as extra SQL text.
                        string sWithOMCondn = string.Empty;
                        string sOMVal = string.Empty;

                        // Fills the three posting flags for this voucher type by reference. They
                        // choose which inclusive-tax rate formula each tax uses below: the
                        // debit-tax flag for IGST, the other-charges flag for CGST and SGST, and
                        // the credit-tax flag for cess.
                        objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sOtherChg2, ref sDebitTax, ref sCreditTax, ref strError1);

                        if (sOtherChg2 == "NO" && sDebitTax == "NO")
                        {
                            // Set to "NO" only when both the other-charges flag and the debit-tax
                            // flag are "NO"; otherwise it stays empty and never equals 'NO' in the
                            // SQL test.
                            sWithOMCondn = sOtherChg2;
                        }

                        // When the voucher body has a GSTRate field, IGSTRate is set only on lines
                        // with IGST, and CGSTRate/SGSTRate only on lines without it. Each takes
                        // GSTRate when positive, halved for CGST and SGST; for example, GSTRate 18
                        // with no IGST gives 9 and 9. Otherwise each rate is derived from the
                        // amounts.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref strError1))
                        {
                            // Derived IGST rate. With exclusive tax it is 100 * tax / amount, so
                            // IGST 180 on 1000 gives 18. With inclusive tax and the debit-tax flag
                            // "NO" or empty, IGST plus cess are taken out of the amount first: 180
                            // / (1180 − 180) * 100 = 18. Otherwise all four taxes are added to the
                            // amount before IGST and cess are taken out again. NULLIF guards a
                            // zero amount, and the result has three decimals.
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) " +
                                "ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / " +
                                "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                "ELSE (CASE WHEN ('" + sDebitTax + "' = 'NO' OR '" + sDebitTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / " +
                                "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + " +
                                "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                ")" +
                                ")) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / " +
                                "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + " +
                                "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                ")" +
                            ")) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iyearid);

                            // The CGST rate follows the same three cases, keyed on the
                            // other-charges flag, and takes CGST, SGST and cess out of an
                            // inclusive amount. For example, CGST 90 and SGST 90 on 1180 give 90 /
                            // (1180 − 180) * 100 = 9.
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) " +
                                "ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / " +
                                "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                "ELSE (CASE WHEN ('" + sOtherChg2 + "' = 'NO' OR '" + sOtherChg2 + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / " +
                                    "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                    ")" +
                                ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / " +
                                    "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                        "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                    ")" +
                                ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) " +
                            "ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iyearid);

                            // The SGST rate mirrors CGST with srt in the numerator; when GSTRate
                            // is set it is also half of that rate.
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) " +
                                                            "THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) " +
                                                        "ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) " +
                                                            "THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / " +
                                                                    "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE " +
                                                    "(CASE WHEN ('" + sOtherChg2 + "' = 'NO' OR '" + sOtherChg2 + "' = '') THEN " +
                                                            "CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / " +
                                                                    "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + " +
                                                                        "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                                                        "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                                                        ")" +
                                                                ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE " +
                                                    "CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / " +
                                                            "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + " +
                                                                                         "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                                                                         "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                                            ")" +
                                                    ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iyearid);

                            // GSTRate is read outside an aggregate in the CASEs above, so it joins
                            // the GROUP BY.
                            sProdCond = sProdCond + ",tbody.GSTRate";
                        }
                        else
                        {
                            // Without a GSTRate field, every line gets all three rates derived
                            // from its amounts with the same formulas. A line with only CGST and
                            // SGST therefore derives an IGST rate of 0 because its irt reads as 0.
                            // Cess then follows with the credit-tax flag, taking all four taxes
                            // out of an inclusive amount.
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) " +
                                "THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / " +
                                    "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE " +
                                "(CASE WHEN ('" + sDebitTax + "' = 'NO' OR '" + sDebitTax + "' = '') THEN " +
                                    "CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / " +
                                        "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                        ")" +
                                    ")) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE " +
                                    "CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / " +
                                        "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                            ")" +
                                    ")) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iyearid);

                            //CGST
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) " +
                                "THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / " +
                                    "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                               "ELSE (CASE WHEN ('" + sOtherChg2 + "' = 'NO' OR '" + sOtherChg2 + "' = '') " +
                                    "THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / " +
                                        "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                        ")" +
                                    ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                               "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / " +
                                    "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                        "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                    ")" +
                                ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iyearid);

                            // SGST
                            strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN " +
                                    "ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / " +
                                            "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                "ELSE (CASE WHEN ('" + sOtherChg2 + "' = 'NO' OR '" + sOtherChg2 + "' = '') " +
                                    "THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / " +
                                            "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                                    "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                            ")" +
                                        ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE " +
                                    "CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / " +
                                            "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                                "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                                    "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                        ")" +
                                    ")) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iyearid);
                        }

                        // Cess
                        strSqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN " +
                                "ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / " +
                                        "NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                            "ELSE (CASE WHEN ('" + sCreditTax + "' = 'NO' OR '" + sCreditTax + "' = '') " +
                                "THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / " +
                                        "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                        ")" +
                                    ")) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE " +
                                "CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / " +
                                        "(NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + " +
                                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + " +
                                            "ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)" +
                                    ")" +
                                ")) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iyearid);

                        // InvValue is the sum of the absolute line amounts. TaxableValue equals
                        // that amount, except for inclusive-tax vouchers with sWithOMCondn "NO",
                        // where the four taxes at the exchange rate are subtracted: 1180 − (90 +
                        // 90 + 0 + 0) = 1000.
                        strSqlCmdText.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((" +
                            "CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sWithOMCondn + "' = 'NO') THEN " +
                            "(CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ " +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) " +
                            "ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sOMVal + ") END),0) as decimal(20,2)) TaxableValue,", iyearid);

                        // Tax amounts are the body values at the exchange rate; cess is summed,
                        // while CGST, SGST and IGST rely on their raw columns being grouped. Cess
                        // ends without a comma, and the separator is appended with sColumns.
                        strSqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST" +
                            ",CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iyearid);

                        // The exchange rate and the item and header columns read outside
                        // aggregates above are grouped here.
                        sProdCond = sProdCond + ",mCurrency.fExchangeRate";
                        sProdCond = sProdCond + ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode,bItem.iDefaultBaseUnitName";
                    }

                    // The raw tbody tax amounts and InclusiveTax are grouped for every body-column
                    // voucher, including when the columns themselves come from sColumns.
                    sProdCond = sProdCond + ",theader.InclusiveTax,ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }

                // Caller-supplied columns come next, followed by a comma that also separates them
                // from the preceding Cess column. With no sColumns only the comma is added.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    strSqlCmdText.AppendFormat(sColumns.Substring(0) + ",");
                }
                else
                {
                    strSqlCmdText.AppendFormat(",", iyearid);
                }

                // BusinessTypes codes: 0 gives B2B, 1 gives B2C, 2 gives EXP, and anything else,
                // including 3, gives IMP. URType names only 0 and 1 and gives '' otherwise.
                strSqlCmdText.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN " +
                    "(ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType," +
                    "CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType, ", iyearid);

                // InwardSupplyType is 'IMPS' for BusinessTypes 3 and 'B2BUR' for every other
                // value. It is the last inner column, so no comma follows it before FROM.
                strSqlCmdText.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMPS' ELSE 'B2BUR' END as InwardSupplyType", iyearid);

                strSqlCmdText.AppendFormat(" FROM tCore_Header_{0}", iyearid);              
                
                // The inner join keeps only headers that have data lines, and each line feeds its
                // own group.
                strSqlCmdText.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iyearid);
                strSqlCmdText.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iyearid);

                // Per-voucher-type header and body tables are named from the voucher type and the
                // year. For example, type 1793 in year 3 reads tCore_HeaderData1793_3 and
                // tCore_Data1793_3, aliased theader and tbody for the rest of the query.
                strSqlCmdText.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iyearid);
                strSqlCmdText.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iyearid);
                                
                if (!string.IsNullOrEmpty(sProdJoin))
                {
                    strSqlCmdText.AppendFormat(sProdJoin ?? "", iyearid);
                }

                // With bSubLedger, the party comes from the sub-ledger master through tag column
                // iTag50 of the line's tags row; otherwise it comes from the account in the line's
                // iBookNo. Either way it is aliased bookac, so later expressions need no change.
                if (bSubLedger)
                {
                    strSqlCmdText.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iyearid);
                    strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iyearid, 50);
                }
                else
                {
                    strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iyearid);
                }

                // vAcct is the account in the line's iCode, shown as SalesPurAccount.
                strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iyearid);

                // Same condition as the header-column block in the SELECT. The vState join exists
                // exactly when PlaceofSupply and iPlaceofSupply are selected, and it follows the
                // same bValidateGSTIN choice of header state field.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                { }
                else
                {
                        if (bValidateGSTIN)
                        {
                            strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                        }
                        else
                        {
                            strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                        }
                }

                // The book account's GST state, which feeds CVState and CViState.
                strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName ");

                // New Fields Products
                strSqlCmdText.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iyearid);
                // The product and unit joins run on both paths. The body-column path still needs
                // them for the vmCore_Product columns in the GROUP BY and for the iTreeId filter
                // in WHERE.
                strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iyearid);
                strSqlCmdText.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iyearid);
                

                // Body-column items are joined from tbody.Item. The filter is added to this
                // method's copy of sCondition, so the caller's string is unchanged.
                if (!(lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                    strSqlCmdText.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");

                    sCondition = sCondition + " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }

                // New Currency FX Table
                strSqlCmdText.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iyearid);

                // For Shipping Account
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                {
                    // Shipping account: the master table is named by the looked-up table name and
                    // the year, and the tag column by iShipAddIsASeperateMaster, so 7 reads
                    // shipAcctTag.iTag7. Its iTreeId filter goes into sCondition like the item
                    // filter.
                    strSqlCmdText.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iyearid);

                    strSqlCmdText.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iyearid, sShipAddTableName, iShipAddIsASeperateMaster);

                    sCondition = sCondition + " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                strSqlCmdText.AppendFormat(" ");
                // sSEDate is pasted in as the first WHERE predicate. iGSTFlag is masked with 0xf0
                // and divided by 16 to read bits 4 to 7. For example, 0x62 gives 6 and is kept,
                // 0x32 gives 3 and is dropped, and a NULL flag counts as 0 and is kept.
                strSqlCmdText.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} " +
                        "AND (ISNULL((0xf0&tCore_Header_{1}.iGSTFlag)/16,0) in (0,6))",
                        sSEDate, iyearid, iVoucherType);

                // Lines must have iAuthStatus 1, and headers must have bVersion 0 and bSuspended
                // 0.
                strSqlCmdText.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iyearid);

                // Raw filter fragments, each prefixed with a space. When non-empty, both need a
                // leading AND because a predicate already comes before them.
                strSqlCmdText.AppendFormat(" " + sCustFilterQry);
                strSqlCmdText.AppendFormat(" " + sCondition);

                // Only data rows with iType 0 are kept.
                strSqlCmdText.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iyearid);

                // ISNULL(..., 0) = 0 keeps rows whose LEFT JOIN found no product or account, as
                // well as rows with iTreeId 0.
                strSqlCmdText.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", iyearid);
                strSqlCmdText.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", iyearid);
                strSqlCmdText.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", iyearid);

                // Sales notes on the body-column path drop lines with a non-zero OtherCharges
                // value. The filter is added only after checking that the voucher's body defines
                // that field, since otherwise tbody.OtherCharges would be an unknown column.
                if ((sBType == "CN-Sales" || sBType == "DN-Sales") && !(lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref strError1))
                    {
                        strSqlCmdText.AppendFormat(" AND (ISNULL(tbody.OtherCharges, 0) = 0) ", iyearid);
                    }
                }

                // Base GROUP BY. mAmount2 is included so lines with different amounts never merge.
                // Caller group columns, the path's sProdCond, and the party and product columns
                // selected above follow.
                strSqlCmdText.AppendFormat(" GROUP BY tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iyearid);

                // Accepts sColumnsGroupBy with or without a leading comma.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                    strSqlCmdText.AppendFormat((sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy));

                // A leading comma is added when missing. sProdCond is never empty here because
                // both paths append to it.
                strSqlCmdText.AppendFormat((sProdCond.Trim().StartsWith(",") ? sProdCond : "," + sProdCond));

                // Mirrors the three party-identity branches of the inner SELECT.
                if (bValidateGSTIN)
                {
                    strSqlCmdText.AppendFormat(",theader.VendorName,theader.GSTIN", iyearid);
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                    {
                        strSqlCmdText.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode", iyearid);
                    }
                    else
                    {
                        strSqlCmdText.AppendFormat(",bookac.sName,bookac.GSTIN", iyearid);
                    }
                }

                // The vmCore_Product columns and theader.SupplyNoteType are grouped on both paths.
                strSqlCmdText.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType," +
                        "vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,bookac.BusinessTypes,theader.SupplyNoteType", iyearid);

                // Header columns used by the note-detail block are grouped under the same
                // condition, and with the same bValidateGSTIN choice, that selected them.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstBaseTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                { }
                else
                {
                    if (bValidateGSTIN)
                        strSqlCmdText.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote", iyearid);
                    else
                        strSqlCmdText.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote", iyearid);
                }

                // Closes the inner query as alias a.
                strSqlCmdText.AppendFormat(" )a ");
                // Rows come back sorted by the outer place-of-supply text.
                strSqlCmdText.AppendFormat(" ORDER BY PlaceofSupply");

                sSQLCmdText = strSqlCmdText.ToString();

                // Runs the finished statement for the company, with any message going to
                // strError1.
                DataSet dsTemp = objBLReg.GetData(sSQLCmdText, ref strError1, iCompId);

                // A null DataSet is the failure signal: it is logged with strError1, copied to
                // strError, and null is returned. A DataSet with no tables instead returns the
                // empty dtTable.
                if (dsTemp != null)
                {
                    if (dsTemp.Tables.Count > 0)
                    {
                        // Only the first table of the result is used.
                        dtTable = dsTemp.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4CDNRInvoicesforInwardOutwardSuppliesv17 - Query Error : " + strError1);

                    strError = strError1;

                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged with its message,
                // copied to strError, and reported as null. Callers therefore check for null
                // rather than catching.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4CDNRInvoicesforInwardOutwardSuppliesv17 : " + ex.Message.ToString());

                strError = ex.Message;

                return null;
            }

            // On success strError is left as the caller passed it.
            return dtTable;
        }
    }
}
