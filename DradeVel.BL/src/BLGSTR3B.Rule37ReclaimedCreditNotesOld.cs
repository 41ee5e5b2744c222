using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN;
using Focus.GSTN.API;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
  public partial class BLGSTR3B
  {
    /// <summary>
    /// sSEDate, sSelectedMonthSEDate, sCustFilterQry, sCondition, sTbljoin, sColumns and
    /// sColumnsGroupBy are pasted into the SQL text as they are, so each must already be valid SQL
    /// for its position. sSEDate filters the credit-note vouchers, and sSelectedMonthSEDate filters
    /// the payment references. iMonthEndDate and iMonthStartDate are integer dates passed to
    /// dbo.IntToDate. strError is assigned only on failure, and the method then returns null.
    /// </summary>
    public DataTable Get3BRule37ReversalToReclaimedCreditNotesOld(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, string sSelectedMonthSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false, bool bReturnsOnline = false)
    {
      // Collects error text from the helper calls made while the query is built. It is copied into
      // strError only when GetData returns no DataSet, so a helper error on its own does not stop
      // the query from running.
      string strErr = string.Empty;
      // Stays empty when the DataSet has no tables, so callers get an empty table in that case and
      // null only on failure.
      DataTable dt = new DataTable();
      try
      {
        string sYear = string.Empty;
        string sColTable = string.Empty;
        string sBooksType = "NO";
        string sColColumns = string.Empty;
        string sIGSTRate = string.Empty;
        string sSGSTRate = string.Empty;
        string sCGSTRate = string.Empty;
        string sCessRate = string.Empty;
        string sTaxilVal = string.Empty;
        string sIGSTVal = "NO";
        string sCGSTVal = "NO";
        bool bIsRndOff = false;
        bool bIsOtherCharges = false;
        bool bIsDiscount = false;
        bool bIsCesNonAdvlVal = false;
        bool bIsStateCes = false;
        bool bIsStateCesNonAdvlAmt = false;
        string sRndOff = string.Empty;
        string sDiscount = string.Empty;
        string sOtherCharges = string.Empty;
        string sCesNonAdVal = string.Empty;
        string sStateCes = string.Empty;
        string sStateCesNonAdvlAmt = string.Empty;
        StringBuilder sb = new StringBuilder();
        // The year id is appended to every core table name (tCore_Header_, tCore_Data_,
        // tCore_Refrn_ and so on) and to every mapped table name. For example, with id 5 the query
        // reads tCore_Header_5.
        sYear = GetiYearID.iYearID.ToString();

        // lst holds the voucher types whose base type is one of the three listed. Membership of
        // iVoucherType in lst is tested again at several points below. The same test must give the
        // same answer at each of them, because the select columns, joins and GROUP BY entries that
        // go with each other are switched by it.
        List<IdNamePair> lst = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref strErr);

        // The mapped column references are built only for voucher types in lst. For any other type
        // every s...Rate string stays empty, and the later mapped-column branch is never taken for
        // that type anyway.
        if (lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          // The parameter names are trimmed in place on the caller's own objects, so the exact
          // string comparisons below match names stored with padding. The caller's list keeps the
          // trimmed values afterwards.
          lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

          // crt and srt are grouped together, so the block below runs if either one is present.
          // Each reference is still only built when its own name exists and has a non-empty
          // column.
          List<GSTFieldsMapping> qryCrt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
          List<GSTFieldsMapping> qryIrt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
          List<GSTFieldsMapping> qryCsrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
          List<GSTFieldsMapping> qryTxVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
          List<GSTFieldsMapping> qryRndOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
          List<GSTFieldsMapping> qryOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
          List<GSTFieldsMapping> qryDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
          List<GSTFieldsMapping> qryCesNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
          List<GSTFieldsMapping> qryStateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
          List<GSTFieldsMapping> qryStateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

          if (qryCrt.Count > 0)
          {
            // Only the first mapping with a given name is used; later duplicates are ignored. A
            // reference is sTableName, then the year, a dot and sColumn. For example, table "T",
            // year "5" and column "C" give "T5.C". An empty sColumn leaves the string empty, and
            // that empty string is what picks the zero-filled branches later.
            if (lstVMD.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
            { sCGSTRate = lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn; }
            if (lstVMD.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
            { sSGSTRate = lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn; }
          }

          // irt gives the IGST rate reference. Unlike crt and srt, it is not grouped with other
          // names, so a mapping with an empty column simply leaves sIGSTRate empty.
          if (qryIrt.Count > 0)
          {
            if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
            { sIGSTRate = lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn; }
          }

          if (qryCsrt.Count > 0)
          {
            if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
            { sCessRate = lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn; }
          }

          // When a txval column is mapped, TaxableValue is read from it, and it is not derived
          // from the rates and tax amounts further down.
          if (qryTxVal.Count > 0)
          {
            if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
            { sTaxilVal = lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn; }
          }

          if (qryRndOff.Count > 0)
          {
            // Round-off, other charges, discount and the three extra cess mappings are honoured
            // only when iHBSFM is 3 or 4. Any other value leaves both the reference string and its
            // flag unset, even when a column is mapped.
            if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
            {
              if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
              { sRndOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn; }
              // iHBSFM 4 also raises the matching bIs... flag. A value of 3 builds the reference
              // but leaves the flag false.
              if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
              { bIsRndOff = true; }
            }
          }

          if (qryOtherCharges.Count > 0)
          {
            if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
            {
              if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
              { sOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn; }
              if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
              { bIsOtherCharges = true; }
            }
          }

          if (qryDiscount.Count > 0)
          {
            if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
            {
              if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
              { sDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn; }
              if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
              { bIsDiscount = true; }
            }
          }

          // The non-ad-valorem cess, state cess and state non-ad-valorem cess references built
          // from here on are added into the Cess total later, next to the ordinary cess value
          // column.
          if (qryCesNonAdVal.Count > 0)
          {
            if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
            {
              if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
              { sCesNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn; }
              if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
              { bIsCesNonAdvlVal = true; }
            }
          }

          if (qryStateCes.Count > 0)
          {
            if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
            {
              if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
              { sStateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn; }
              if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
              { bIsStateCes = true; }
            }
          }

          if (qryStateCesNonAdvlAmt.Count > 0)
          {
            if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
            {
              if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
              { sStateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + sYear + "." + lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn; }
              if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
              { bIsStateCesNonAdvlAmt = true; }
            }
          }
        }

        // PurNetAmount chooses between PurAmount and PmtAmount. PurAmount is used when the payment
        // is larger than it or is zero; otherwise PmtAmount is used. For example, PurAmount 1000
        // with PmtAmount 400 gives 400.00. PmtAmount 1500 or 0 gives 1000.00.
        sb.AppendFormat("SELECT CASE WHEN ((ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) OR ISNULL(PmtAmount, 0) = 0) THEN CAST(ISNULL(PurAmount, 0) as decimal(20,2)) ELSE CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) END as PurNetAmount,");
        // Each tax column applies its rate to the same chosen base as PurNetAmount and rounds to
        // two decimals. For example, a base of 400 at IGSTRate 18 gives 400 × 18 / 100 = 72.00.
        // With PmtAmount 0 and PurAmount 1000, the same rate gives 180.00.
        sb.AppendFormat(" CASE WHEN ((ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) OR ISNULL(PmtAmount, 0) = 0) THEN CAST(ISNULL((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * ISNULL(b.IGSTRate, 0) / 100), 0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * ISNULL(b.IGSTRate, 0) / 100), 0) as decimal(20,2)) END as PurIGSTAmount,");
        sb.AppendFormat(" CASE WHEN ((ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) OR ISNULL(PmtAmount, 0) = 0) THEN CAST(ISNULL((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * ISNULL(b.CGSTRate, 0) / 100), 0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * ISNULL(b.CGSTRate, 0) / 100), 0) as decimal(20,2)) END as PurCGSTAmount,");
        sb.AppendFormat(" CASE WHEN ((ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) OR ISNULL(PmtAmount, 0) = 0) THEN CAST(ISNULL((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * ISNULL(b.SGSTRate, 0) / 100), 0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * ISNULL(b.SGSTRate, 0) / 100), 0) as decimal(20,2)) END as PurSGSTAmount,");
        sb.AppendFormat(" CASE WHEN ((ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) OR ISNULL(PmtAmount, 0) = 0) THEN CAST(ISNULL((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * ISNULL(b.CessRate, 0) / 100), 0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * ISNULL(b.CessRate, 0) / 100), 0) as decimal(20,2)) END as PurCess,");
        // b.* brings every column of the joined credit-note rows after the five computed columns.
        // Adding a column to the select list of a therefore also adds it to the result table.
        sb.AppendFormat("b.* FROM (");
        // Subquery c totals the absolute amounts of all reference rows posted in the selected
        // month, per referenced entry, regardless of voucher type. Only authorised lines of
        // current, unsuspended headers count. Its iRef becomes the AdjustedRef that b must match.
        sb.AppendFormat(" select tCore_Refrn_{0}.iRef AdjustedRef,ISNULL(SUM(ABS(tCore_Refrn_{0}.mAmount)), 0) PmtAmount", sYear);
        sb.AppendFormat(" FROM tCore_Header_{0}", sYear);
        sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", sYear);
        sb.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", sYear);
        // sSelectedMonthSEDate is inserted as a complete condition, so it must refer to the yearly
        // tables by their full names, because this subquery has no aliases.
        sb.AppendFormat(" WHERE {0}", sSelectedMonthSEDate);
        sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", sYear);
        sb.AppendFormat(" GROUP BY tCore_Refrn_{0}.iRef)c", sYear);
        // The inner join drops every credit-note row whose AdjustedRef has no payment in the
        // selected month, and every payment with no matching credit-note row.
        sb.Append(" JOIN(");
        sb.AppendFormat(" SELECT a.AdjustedRef,a.PurAmount,a.CGSTRate,a.SGSTRate,a.IGSTRate,a.CessRate,ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,a.AdjInvDate RefAdjDate,", sYear);
        // sBType becomes a quoted literal, with each single quote doubled, and is returned as the
        // Document column. A null value gives an empty literal.
        sb.AppendFormat("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", sYear);
        sb.AppendFormat("a.iNoPaymentDays,a.iPrevMonthNoPaymentDays,a.ITCEligible,", sYear);
        sb.AppendFormat("a.ValidateGSTIN,", sYear);
        // Rate and ValidRate are computed in one of two ways, depending on whether the voucher
        // type is in lst. SalPurReturnType is returned as 1 or 0 to show which way was taken.
        if (lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          // Rate is the IGST rate when it is positive, and otherwise CGST plus SGST. ValidRate is
          // 1 only when that rate is one of the listed values. For example, 9 + 9 gives 18.00 with
          // ValidRate 1, and 2 + 2 gives 4.00 with ValidRate 0.
          sb.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
        }
        else
        {
          // For types outside lst, the CGST plus SGST sum is snapped into bands, and ValidRate is
          // fixed at 1. Examples: 0.4 gives 0.25, exactly 1 gives 1.00, 1.8 gives 1.50, 5 gives
          // 5.00 and 7 gives 7.50. A sum of 0, exactly 6 or anything above 8 falls to the ELSE,
          // which rounds each half separately, so 9 + 9 gives 18.00.
          sb.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
        }
        // IsAdjInvFiled, ValidAdjustment, iStatus and the reverse-charge and note-supply columns
        // are fixed constants, so every returned row carries the same values in them.
        sb.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,a.CVState,a.CViState,", sYear);
        sb.AppendFormat("0 iReverseCharge,'N' ReverseCharge,0 iNoteSupplyType,'' NoteSupplyType,'' JsonNoteSupplyType,", sYear);
        sb.AppendFormat("a.TypeofPurchase,a.Product,a.HSN,a.Units,a.FUnits,", sYear);
        // When a.ProdType is empty, the first row of vGST_GetTopProduct is used for the same
        // voucher number and voucher name. A NULL ProdType also reaches this lookup, because NULL
        // <> '' is not true. The empty strings around a.AdjInvNo add nothing to the value.
        sb.AppendFormat("CASE WHEN (a.ProdType <> '') THEN a.ProdType ELSE (SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdType,", sYear);
        sb.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdCategory,", sYear);
        sb.AppendFormat("a.EComProduct,", sYear);
        sb.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,", sYear);
        sb.AppendFormat("a.iPlaceofSupply,a.PlaceofSupply, a.ValidPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,", sYear);
        sb.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,", sYear);
        // A positive TaxableValue is kept. Otherwise it is recovered from the tax as 100 / rate ×
        // tax. For example, IGSTRate 18 with IGST 90 gives 500.00, and CGST 9 + SGST 9 with 45 +
        // 45 also gives 500.00. NULLIF turns a zero rate or zero tax into NULL, so the result
        // becomes 0 and no division by zero occurs.
        sb.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,", sYear);
        sb.AppendFormat("a.FiledDate,a.BusinessType,a.TypeofTaxpayers,a.URType,a.PreGST, 1 iStatus ", sYear);
        sb.AppendFormat(" FROM (", sYear);
        // A line with its own reference keeps that reference. A line without one takes the
        // reference of its header row from y, so every row of a can be matched against c.
        sb.Append(" SELECT CASE WHEN (ISNULL(x.PurRef,0) = 0) THEN y.PurRef ELSE x.PurRef END as AdjustedRef,");
        // With inclusive tax, the tax share is removed from the reference amount as amount × GST
        // rates / (100 + all rates incl. cess), and the cess amount is removed as well. For
        // example, 1180 at 9 + 9 with no cess gives 1180 − 180 = 1000.00. Otherwise the reference
        // amount is used when the line has a reference and the invoice value covers it, and the
        // invoice value is used in every other case. For example, InvValue 1000 with ref 600 gives
        // 600, and ref 1200 gives 1000.
        sb.Append(" CASE WHEN (ISNULL(x.InclusiveTax,0) = 1) THEN (CAST(ISNULL(x.PurRefAmount, 0) as decimal(20,2)) - (CAST((ISNULL(x.PurRefAmount, 0) * (x.IGSTRate + x.CGSTRate + x.SGSTRate)) / (100 + x.IGSTRate + x.CGSTRate + x.SGSTRate + x.CessRate) as decimal(20,2)) + CAST(ISNULL(x.Cess, 0) as decimal(20,2)))) WHEN ((ISNULL(x.InvValue,0) >= ISNULL(x.PurRefAmount,0)) AND (ISNULL(x.PurRef,0) > 0)) THEN CAST(ISNULL(x.PurRefAmount, 0) as decimal(20,2)) ELSE CAST(ISNULL(x.InvValue, 0) as decimal(20,2)) END as PurAmount,");
        sb.Append(" x.* FROM (");
        // x lists one row per grouped line. refrn.mAmount is taken as an absolute value, so the
        // sign of the reference posting does not affect PurAmount.
        sb.AppendFormat(" select tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", sYear);
        // GSTIN validation reads the party name and GSTIN from the header, and counts any
        // non-empty GSTIN as valid. Without it, both come from the book account, and validity
        // depends on the business and taxpayer type below.
        if (bValidateGSTIN == true)
        {
          sb.AppendFormat("1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", sYear);
        }
        else
        {
          sb.Append("'' ShippingTagName,'' ShippingTagCode,");
          // ValidGSTIN rules: BusinessTypes 0, or type 2 with TypeofTaxpayers 8 or 14, is valid
          // only with a GSTIN. The other cases of 1, 2 or 3 are valid only without one. For
          // example, type 1 with an empty GSTIN gives 1, and type 2/8 with an empty GSTIN gives 0.
          // Any other type hits ELSE '', which SQL Server converts to 0 in this integer CASE.
          sb.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", sYear);
        }
        // Both day counts are measured from the voucher date. iNoPaymentDays runs to iMonthEndDate
        // and iPrevMonthNoPaymentDays to iMonthStartDate. For example, a voucher 200 days before
        // month end with a 30-day month gives about 200 and 170. When iMonthEndDate is not
        // positive, both are 0, and the 180-day filter in the WHERE clause is also skipped.
        if (iMonthEndDate > 0)
        {
          sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", sYear, iMonthEndDate);
          sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", sYear, iMonthStartDate);
        }
        else
        {
          sb.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
        }
        sb.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,");
        // Whether the ITCEligible field exists on this voucher type decides two things: whether
        // its value can be selected, and whether any line passes the WHERE filter at all.
        bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref strErr);
        // The real ITCEligible value is returned only for CN-Purchase. All other document types
        // report 0 in the column, even though the WHERE clause still filters on the header value.
        if (sBType == "CN-Purchase")
        {
          if (bITCEligibleFld)
          {
            sb.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,", sYear);
            // The header field is not aggregated, so it must join the GROUP BY. sColumnsGroupBy is
            // a by-value parameter, so this change stays inside this call.
            sColumnsGroupBy += ",theader.ITCEligible ";
          }
          else
          {
            sb.AppendFormat("0 ITCEligible,", sYear);
          }
        }
        else
        {
          sb.AppendFormat("0 ITCEligible,", sYear);
        }

        // The adjusted-invoice, reason and place-of-supply columns are produced only in this mode.
        // The vState join and the matching GROUP BY entries further down use the same condition,
        // so all three must stay in step.
        if (iEnableCrDrBodyFldsQuery <= 0 || lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          // inum is split at the first colon. The part before it becomes AdjInvVt, matched later
          // to a voucher abbreviation, and the part after it becomes AdjInvNo. For example,
          // "SI:42" gives "SI" and "42". Without a colon CHARINDEX is 0, so AdjInvVt is empty and
          // AdjInvNo is the whole of inum.
          sb.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", sYear);
          sb.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", sYear);
          // PreGST is 'Y' when the header idt is below the fixed threshold written here.
          // AdjInvValue is the absolute header val rounded to two decimals.
          sb.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,", sYear);
          // Reason codes 0 to 5 map to the listed texts. NULL counts as 0 (Sales Return), and any
          // other code becomes 'Others'.
          sb.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,", sYear);
          if (bValidateGSTIN == true)
          {
            // Place of supply comes from the header GSTINState here and from PlaceofSupply in the
            // other branch. It is valid only when the header value and the joined state TIN are
            // both positive. An empty TIN is read as 0, so iPlaceofSupply is 0 and the row is
            // invalid.
            sb.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", sYear);
          }
          else
          {
            sb.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", sYear);
          }
        }
        // CVState and CViState come from the party account's own GST state, through vAcctState.
        // They are independent of the header place of supply.
        sb.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", sYear);
        // Only the high byte of iVoucherType is compared. For example, 4097 & 0xff00 = 4096 gives
        // 'Credit Note'. Types whose high byte matches none of the three give an empty string.
        sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", sYear);
        // The CASE stops at its first match, so the three base types of lst, which appear in both
        // lists, always give 'D'. Only 4096 reaches 'C', and 4864 gives 'R'.
        sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", sYear);
        // ValidInvValue is 1 when the group's absolute line amounts add up to more than zero.
        sb.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", sYear);
        sb.AppendFormat("", sYear);
        // For types in lst, product columns come from vmCore_Product through tCore_Indta. Rates
        // and tax amounts come from the mapped columns, and InclusiveTax is fixed at 0, so the
        // inclusive branch of PurAmount is never taken for these types.
        if (lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          sb.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", sYear);
          // With HSN-based item typing, a code that starts with 99 is a Service. For example,
          // '998314' gives Service, while '8471' and '1999' give Goods, because CHARINDEX must
          // return exactly 1.
          if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId) == true)
          {
            sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", sYear);
          }
          else
          {
            sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", sYear);
          }
          // A NULL category or 0 maps to 'Normal', 1 to 5 map to the listed names, and any other
          // value gives an empty string.
          sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", sYear);
          // The product e-commerce flag is reported only for sales notes when the section
          // preference is on. Its column is then added to GROUP BY; every other case reports 'NA'.
          if (objPref.bEnableSectionNineFive == true && (sBType == "CN-Sales" || sBType == "DN-Sales"))
          {
            sb.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
            sColColumns += ",vmCore_Product.EComProduct";
          }
          else
          {
            sb.Append("'NA' EComProduct,");
          }
          sb.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", sYear);
          // TypeofPurchase codes 0 to 5 map to the listed labels and a NULL gives ''. Any other
          // non-null code gives the ineligible-credit label. The WHERE clause later keeps only
          // codes 3, 4 and 5.
          if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
          {
            sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", sYear);
            sColColumns += ",tbody.TypeofPurchase";
          }
          else
          {
            sb.AppendFormat("'' TypeofPurchase,", sYear);
          }
          // With the preference set, mapped tax and taxable amounts are used as stored. The else
          // branch multiplies each of them by the exchange rate, and ISNULL(fExchangeRate, 1)
          // leaves lines without an FX row unscaled.
          if (objPref.bReportTransCurrency)
          {
            // Four layouts are possible: IGST with CGST/SGST, IGST only, CGST and SGST both, or
            // neither. A layout that has only one of CGST or SGST and no IGST falls to the last
            // branch, where every tax column is zero.
            if ((!string.IsNullOrEmpty(sCGSTRate) || !string.IsNullOrEmpty(sSGSTRate)) && !string.IsNullOrEmpty(sIGSTRate))
            {
              // Each tax amount column is found by replacing every "Input" in the rate reference
              // with "Val". For example, a rate reference "tInput5.cRate" would give the amount
              // reference "tVal5.cRate". The rates keep three decimals for CGST and SGST and two
              // for IGST.
              sb.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", sYear);
              if (string.IsNullOrEmpty(sTaxilVal))
              {
                // Without a mapped taxable column, TaxableValue is 100 / SUM(rate) × SUM(tax). For
                // example, a rate of 18 with tax 90 gives 500.00. The IGST form is used whenever
                // the row's IGST rate is positive.
                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", sYear);
                // InvValue is the tax plus the derived taxable value. For example, 90 + 500 gives
                // 590.00. When all rates are zero, the absolute line amount mAmount2 is used
                // instead.
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", sYear);
              }
              else
              {
                // With a mapped taxable column, InvValue adds that column's value to the tax
                // directly. For example, 90 + 500 gives 590.00. TaxableValue itself is then
                // written once, further down.
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", sYear);
              }
              // Every mapped rate and amount expression used outside an aggregate is also listed
              // here, with the same ISNULL wrapping, so that the GROUP BY accepts the select list.
              sColColumns = sColColumns + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
            }
            else if (!string.IsNullOrEmpty(sIGSTRate))
            //IGST
            {
              sb.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", sYear);
              if (string.IsNullOrEmpty(sTaxilVal))
              {
                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", sYear);
                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", sYear);
              }
              else
              {
                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", sYear);
              }
              sColColumns = sColColumns + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)";
            }
            else if (!string.IsNullOrEmpty(sCGSTRate) && !string.IsNullOrEmpty(sSGSTRate))
            //CGST,SGST
            {
              sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", sYear);
              if (string.IsNullOrEmpty(sTaxilVal))
              {
                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", sYear);
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", sYear);
              }
              else
              {
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", sYear);
              }
              sColColumns = sColColumns + ",ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
            }
            else
            {
              // With no usable rate mapping, all tax columns are zero and InvValue is the absolute
              // line amount. TaxableValue then comes from the mapped taxable column if there is
              // one, and is zero otherwise.
              sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", sYear);
              sb.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", sYear);
            }
            // This is the only place TaxableValue is written when a taxable column is mapped. The
            // rate branches above skip it in that case, so the column appears only once.
            if (!string.IsNullOrEmpty(sTaxilVal))
            {
              sb.AppendFormat("CAST(ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", sYear);
              sColColumns = sColColumns + ",ISNULL(" + sTaxilVal.Replace("Input", "Val") + ",0)";
            }
            else if (string.IsNullOrEmpty(sCGSTRate) && string.IsNullOrEmpty(sSGSTRate) && string.IsNullOrEmpty(sIGSTRate) && string.IsNullOrEmpty(sTaxilVal))
            {
              sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", sYear);
            }
            // The Cess amount is the sum of whichever of the four cess value columns are mapped.
            // For example, a cess of 10 and a state cess of 5 give (10 + 5) = 15. With none
            // mapped, Cess is 0. CessRate comes only from the ordinary cess mapping.
            List<string> listAdvanceAmount = new List<string>();
            if (!string.IsNullOrEmpty(sCessRate))
            {
              listAdvanceAmount.Add("CAST(ISNULL(" + sCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sb.Append("CAST(ISNULL(" + sCessRate + ",0) as decimal(20,2)) CessRate,");
              sColColumns = sColColumns + ",ISNULL(" + sCessRate + ",0),ISNULL(" + sCessRate.Replace("Input", "Val") + ",0)";
            }
            else
            {
              sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
            }
            if (!string.IsNullOrEmpty(sCesNonAdVal))
            {
              listAdvanceAmount.Add("CAST(ISNULL(" + sCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sColColumns = sColColumns + ",ISNULL(" + sCesNonAdVal.Replace("Input", "Val") + ",0)";
            }
            if (!string.IsNullOrEmpty(sStateCes))
            {
              listAdvanceAmount.Add("CAST(ISNULL(" + sStateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sColColumns = sColColumns + ",ISNULL(" + sStateCes + ",0),ISNULL(" + sStateCes.Replace("Input", "Val") + ",0)";
            }
            if (!string.IsNullOrEmpty(sStateCesNonAdvlAmt))
            {
              listAdvanceAmount.Add("CAST(ISNULL(" + sStateCesNonAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sColColumns = sColColumns + ",ISNULL(" + sStateCesNonAdvlAmt.Replace("Input", "Val") + ",0)";
            }
            if (listAdvanceAmount.Count > 0)
            {
              // The parts are joined with " + " inside one pair of brackets, so a single mapped
              // column gives "(expr)". Cess is the last column of this branch and has no trailing
              // comma, so the comma that follows must come from the sColumns handling.
              var sCessAdv = "(" + string.Join(" + ", listAdvanceAmount) + ")";
              sb.AppendFormat("{0} Cess ", sCessAdv);
            }
            else
            {
              sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
            }
            // The exchange rate is added to GROUP BY in both currency branches. This is required
            // in the scaled branch, where it appears outside any aggregate.
            sColColumns += ",mCurrency.fExchangeRate";
          }
          else
          {
            if ((!string.IsNullOrEmpty(sCGSTRate) || !string.IsNullOrEmpty(sSGSTRate)) && !string.IsNullOrEmpty(sIGSTRate))
            {
              // The same four layouts as in the stored-amount branch, with each tax, taxable and
              // cess amount multiplied by the line's exchange rate. For example, a rate of 2 with
              // tax 45 gives 90.00. The rates themselves are not scaled.
              sb.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", sYear);
              if (string.IsNullOrEmpty(sTaxilVal))
              {
                // The rates are summed unscaled and the taxes scaled, so TaxableValue comes out in
                // scaled units. For example, a rate of 18 with tax 45 at exchange rate 2 gives 100
                // / 18 × 90 = 500.00.
                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", sYear);
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", sYear);
              }
              else
              {
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", sYear);
              }
              sColColumns = sColColumns + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
            }
            else if (!string.IsNullOrEmpty(sIGSTRate))
            //IGST
            {
              sb.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", sYear);
              if (string.IsNullOrEmpty(sTaxilVal))
              {
                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", sYear);
                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", sYear);
              }
              else
              {
                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", sYear);
              }
              sColColumns = sColColumns + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)";
            }
            else if (!string.IsNullOrEmpty(sCGSTRate) && !string.IsNullOrEmpty(sSGSTRate))
            //CGST,SGST
            {
              sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", sYear);
              if (string.IsNullOrEmpty(sTaxilVal))
              {
                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", sYear);
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", sYear);
              }
              else
              {
                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", sYear);
              }
              sColColumns = sColColumns + ",ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
            }
            else
            {
              sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", sYear);
              sb.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", sYear);
            }
            if (!string.IsNullOrEmpty(sTaxilVal))
            {
              sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxilVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", sYear);
              sColColumns = sColColumns + ",ISNULL(" + sTaxilVal.Replace("Input", "Val") + ",0)";
            }
            else if (string.IsNullOrEmpty(sCGSTRate) && string.IsNullOrEmpty(sSGSTRate) && string.IsNullOrEmpty(sIGSTRate) && string.IsNullOrEmpty(sTaxilVal))
            {
              sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", sYear);
            }

            List<string> listAdvanceAmountFX = new List<string>();
            if (!string.IsNullOrEmpty(sCessRate))
            {
              listAdvanceAmountFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sb.Append("CAST(ISNULL(" + sCessRate + ",0) as decimal(20,2)) CessRate,");
              sColColumns = sColColumns + ",ISNULL(" + sCessRate + ",0),ISNULL(" + sCessRate.Replace("Input", "Val") + ",0)";
            }
            else
            {
              sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
            }
            if (!string.IsNullOrEmpty(sCesNonAdVal))
            {
              listAdvanceAmountFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sColColumns = sColColumns + ",ISNULL(" + sCesNonAdVal.Replace("Input", "Val") + ",0)";
            }
            if (!string.IsNullOrEmpty(sStateCes))
            {
              listAdvanceAmountFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sColColumns = sColColumns + ",ISNULL(" + sStateCes + ",0),ISNULL(" + sStateCes.Replace("Input", "Val") + ",0)";
            }
            if (!string.IsNullOrEmpty(sStateCesNonAdvlAmt))
            {
              listAdvanceAmountFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesNonAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
              sColColumns = sColColumns + ",ISNULL(" + sStateCesNonAdvlAmt.Replace("Input", "Val") + ",0)";
            }
            if (listAdvanceAmountFX.Count > 0)
            {
              var sCessAdv = "(" + string.Join(" + ", listAdvanceAmountFX) + ")";
              sb.AppendFormat("{0} Cess ", sCessAdv);
            }
            else
            {
              sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
            }
            sColColumns += ",mCurrency.fExchangeRate";
          }
          // The line serial number is grouped on, and so is the line amount in the main GROUP BY,
          // so each body line stays its own group. The SUMs above therefore work on a single
          // line's values.
          sColColumns += string.Format(",tCore_Data_{0}.iSerialNo", sYear);
          // The body and footer screen-data tables are joined only for types in lst, which are the
          // only types whose select list uses the mapped column references.
          sColTable = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", sYear);
          sColTable += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", sYear);
        }
        else
        {
          // In body-field mode nothing is written for types outside lst. Their tax and value
          // columns must then arrive through sColumns.
          if (iEnableCrDrBodyFldsQuery > 0)
          {
          }
          else
          if (objPref.bReportTransCurrency)
          {
            // In this branch rates are derived from the tbody tax amounts (irt, crt, srt, csrt)
            // and from the FX line amount mFxAmount2, which is used unscaled. The product columns
            // are blank and HSN is the fixed 'Y'.
            sb.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,", sYear);
            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
            {
              sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", sYear);
              sColColumns += ",tbody.TypeofPurchase";
            }
            else
            {
              sb.AppendFormat("'' TypeofPurchase,", sYear);
            }
            sb.AppendFormat("'Y' HSN,'' Units,'' FUnits,", sYear);
            string sBookPositive = string.Empty;
            string sAddIRT = string.Empty;
            string sDiscountExclusive = string.Empty;
            // This call fills sBooksType, sCGSTVal and sIGSTVal, each of which starts as "NO".
            // Their values are written into the SQL as literals, so the comparisons such as 'NO' =
            // 'NO' are settled once per query, not per row.
            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sBooksType, ref sCGSTVal, ref sIGSTVal, ref strErr);
            // When sIGSTVal is "YES", the cess amount is added to the gross used in the
            // inclusive-rate formulas.
            if (sIGSTVal == "YES")
            {
              sAddIRT = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
            }
            // sBookPositive becomes "NO" only when both sBooksType and sCGSTVal are "NO". Only
            // then does TaxableValue strip the taxes out of an inclusive amount.
            if (sBooksType == "NO" && sCGSTVal == "NO")
            {
              sBookPositive = sBooksType;
            }
            // When the voucher type has a GSTRate body field, a positive GSTRate is used as the
            // IGST rate on lines with IGST, and is halved into CGST and SGST on lines without
            // IGST. For example, 18 gives 9 and 9. A zero GSTRate falls back to deriving the rate
            // from the amounts.
            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref strErr))
            {
              // Exclusive lines use 100 × tax / gross; for example, 90 on 500 gives 18. Inclusive
              // lines with sCGSTVal "NO" use tax / (gross − IGST − cess) × 100, so 90 on 590 gives
              // 18. Otherwise the taxes are first added to the gross and then removed, so 90 on
              // 500 gives 90 / (590 − 90) × 100 = 18. NULLIF turns a zero gross into NULL, which
              // then gives a rate of 0.
              sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCGSTVal + "' = 'NO' OR '" + sCGSTVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", sYear);
              // The CGST rate uses sBooksType, not sCGSTVal, to choose its inclusive formula. It
              // also removes CGST, SGST and cess from the gross. For example, CGST 45 on an
              // inclusive 590 with 45 SGST and no cess gives 45 / 500 × 100 = 9.
              sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", sYear);
              sColColumns += ",tbody.GSTRate";
            }
            else
            {
              sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCGSTVal + "' = 'NO' OR '" + sCGSTVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", sYear);
            }
            // CessRate uses sIGSTVal to pick its formula and removes all four taxes from the
            // inclusive gross. For example, a cess of 10 on 610 with 90 IGST gives 10 / 510 × 100
            // ≈ 1.961.
            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIGSTVal + "' = 'NO' OR '" + sIGSTVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", sYear);
            // InvValue is the summed absolute gross. TaxableValue removes the four taxes only for
            // inclusive lines when sBookPositive is "NO"; for example, 1180 − (90 + 90) gives
            // 1000.00. In every other case it is the gross itself, because sDiscountExclusive
            // stays empty.
            sb.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sBookPositive + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sDiscountExclusive + ") END),0) as decimal(20,2)) TaxableValue,", sYear);
            // The tax amounts are read straight from the body fields, and Cess is their sum. This
            // is the last column of the branch and has no trailing comma.
            sb.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", sYear);
            // These columns appear outside aggregates above, so they must be grouped on. The FX
            // gross is also grouped, so each line keeps its own value.
            sColColumns += ",mCurrency.fExchangeRate";
            sColColumns += ",mCurrency.mFxAmount2";
            sColColumns += ",theader.InclusiveTax";
          }
          else
          {
            // Same layout as the transaction-currency branch, except the gross is
            // tCore_Data.mAmount2 and every tax amount is multiplied by ISNULL(fExchangeRate, 1).
            // The rates are therefore taken from tax and gross that are both in base units.
            sb.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,", sYear);
            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
            {
              sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", sYear);
              sColColumns += ",tbody.TypeofPurchase";
            }
            else
            {
              sb.AppendFormat("'' TypeofPurchase,", sYear);
            }
            sb.AppendFormat("'Y' HSN,'' Units,'' FUnits,", sYear);
            string sBookPositive = string.Empty;
            string sAddIRT = string.Empty;
            string sDiscountExclusive = string.Empty;
            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sBooksType, ref sCGSTVal, ref sIGSTVal, ref strErr);
            if (sIGSTVal == "YES")
            {
              // Here the cess added to the inclusive gross is scaled too, so all terms of the
              // denominator use the same units.
              sAddIRT = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
            }
            if (sBooksType == "NO" && sCGSTVal == "NO")
            {
              sBookPositive = sBooksType;
            }
            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref strErr))
            {
              sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCGSTVal + "' = 'NO' OR '" + sCGSTVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", sYear);
              sColColumns += ",tbody.GSTRate";
            }
            else
            {
              sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCGSTVal + "' = 'NO' OR '" + sCGSTVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", sYear);
              sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBooksType + "' = 'NO' OR '" + sBooksType + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", sYear);
            }
            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIGSTVal + "' = 'NO' OR '" + sIGSTVal + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sAddIRT + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", sYear);
            // Same taxable rule as the transaction-currency branch, using mAmount2 and scaled
            // taxes. For example, a gross of 1180 with rate-1 taxes 90 + 90 gives 1000.00.
            sb.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sBookPositive + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sDiscountExclusive + ") END),0) as decimal(20,2)) TaxableValue,", sYear);
            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", sYear);
            sColColumns += ",mCurrency.fExchangeRate";
            sColColumns += ",theader.InclusiveTax";
          }

          // The raw tax fields are grouped on in both body-field branches, because they appear
          // outside aggregates in the TaxableValue and tax amount columns.
          sColColumns += string.Format(",tCore_Data_{0}.iSerialNo", sYear);
          sColColumns += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
        }
        // sColumns is appended raw and must be valid select-list SQL without a trailing comma. The
        // comma added here separates it from BusinessType, and with no extra columns it still
        // separates Cess from BusinessType. In body-field mode for a type outside lst no Cess
        // column was added, and the list already ends with a comma.
        if (!string.IsNullOrEmpty(sColumns.Trim()))
        {
          // Substring(0) returns the whole string. The text is used as the format string of
          // AppendFormat, so any brace in sColumns is read as a format item.
          sb.AppendFormat((sColumns.Substring(0)) + ",");
        }
        else if (iEnableCrDrBodyFldsQuery <= 0 || lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          sb.AppendFormat(",");
        }
        // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP, and anything else to IMP. URType gives
        // B2B or B2CL for 0 and 1, and empty text otherwise. A NULL counts as 0.
        sb.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ", sYear);
        sb.AppendFormat(" FROM tCore_Header_{0}", sYear);
        sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", sYear);
        sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", sYear);
        // The per-voucher-type header and body field tables are named after both the type and the
        // year. For example, type 4097 in year 5 gives tCore_HeaderData4097_5 and
        // tCore_Data4097_5.
        sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, sYear);
        sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, sYear);
        if (!string.IsNullOrEmpty(sColTable))
        {
          sb.AppendFormat(sColTable ?? "");
        }
        // With sub-ledgers, the party account comes from the sub-ledger master through tag column
        // iTag50 of the line's tags row. Otherwise it comes from the line's iBookNo.
        if (bSubLedger)
        {
          sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", sYear);
          sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", sYear, 50);
        }
        else
        {
          sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", sYear);
        }
        sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", sYear);
        // vState is joined under the same condition as the place-of-supply columns, so those
        // columns always have the alias they refer to.
        if (iEnableCrDrBodyFldsQuery <= 0 || lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          if (bValidateGSTIN == true)
          {
            sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
          }
          else
          {
            sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
          }
        }
        sb.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");
        sb.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", sYear);
        sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", sYear);
        // A line without an FX row gets NULLs here, which the ISNULL(fExchangeRate, 1) expressions
        // treat as a rate of 1.
        sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", sYear);
        // This left join gives one row per reference posting of the line, so a line with two
        // references yields two groups. Lines without a reference are kept with NULL reference
        // columns.
        sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", sYear);
        sb.AppendFormat(" ");
        sb.AppendFormat(" " + sTbljoin + " ");
        // Only vouchers of the requested type within sSEDate are read. sSEDate is inserted as
        // written and must use the full yearly table names.
        sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, sYear, iVoucherType);
        // Reference rows of any non-zero iRefType are excluded. Lines with no reference row pass,
        // because ISNULL turns the missing type into 0.
        sb.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");
        // Only lines dated more than 180 days before iMonthEndDate stay. For example, a voucher
        // dated 181 days before month end passes, and one dated 180 days before is dropped.
        if (iMonthEndDate > 0)
        {
          sb.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", sYear, iMonthEndDate);
        }
        // Only purchase types 3, 4 and 5 pass. A NULL or missing body value counts as 0 and is
        // excluded.
        sb.Append(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
        // Only ITCEligible 3 or 4 pass. A NULL value counts as 0 and is excluded, and so is every
        // line of a voucher type whose header has no ITCEligible field.
        if (bITCEligibleFld)
        {
          sb.Append(" AND (ISNULL(theader.ITCEligible, 0) IN (3,4))");
        }
        else
        {
          sb.Append(" AND 1 = 0");
        }
        // Only authorised lines of current, unsuspended headers are read, and only lines with
        // iType 0.
        sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", sYear);
        sb.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", sYear);
        // Lines are dropped when their product, party account or posting account has a non-zero
        // iTreeId. A missing product or account passes, because the NULL counts as 0.
        sb.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", sYear);
        sb.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", sYear);
        sb.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", sYear);
        // Caller filters are appended last, so they may use any alias joined above, including
        // theader, tbody, bookac and mCurrency.
        sb.AppendFormat(" " + sCustFilterQry);
        sb.AppendFormat(" " + sCondition);
        // The reference id, reference amount and line amount are in the grouping key, so each
        // group is a single line and reference pair.
        sb.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", sYear);
        // A leading comma is added when the caller's list lacks one. The text passes through
        // AppendFormat as a format string, so braces in it would be read as format items.
        if (!string.IsNullOrEmpty(sColumnsGroupBy))
        {
          sb.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
        }
        // sColColumns is never empty here, because both branches above add the line serial number
        // to it. Prefixing a comma therefore never leaves an empty GROUP BY entry.
        sb.AppendFormat(sColColumns.Trim().StartsWith(",") ? sColColumns : "," + sColColumns);
        // The grouped party name and GSTIN follow the same source as the select list, either the
        // header or the book account.
        if (bValidateGSTIN == true)
        {
          sb.AppendFormat(",theader.VendorName,theader.GSTIN");
        }
        else
        {
          sb.AppendFormat(",bookac.sName,bookac.GSTIN");
        }
        sb.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,");
        sb.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN");
        // These header columns match the ones selected in the same mode. Leaving them out while
        // selecting them would make the GROUP BY reject the query.
        if (iEnableCrDrBodyFldsQuery <= 0 || lst.Where(x => x.ID.Equals(iVoucherType)).Count() > 0)
        {
          if (bValidateGSTIN == true)
          {
            sb.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
          }
          else
          {
            sb.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
          }
        }
        // y lists each header reference of the same type, period and status. Because the join is
        // on header id alone, every row of x is repeated once for each reference on its header.
        sb.AppendFormat(")x JOIN (", sYear);
        sb.AppendFormat(" select tCore_Header_{0}.iHeaderId,tCore_Refrn_{0}.iRef PurRef", sYear);
        sb.AppendFormat(" FROM tCore_Header_{0}", sYear);
        sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId =tCore_Header_{0}.iHeaderId", sYear);
        sb.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", sYear);
        sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, sYear, iVoucherType);
        sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", sYear);
        sb.AppendFormat(" AND (ISNULL(tCore_Refrn_{0}.iRefType,0) = 0)", sYear);
        sb.Append(")y on y.iHeaderId = x.iHeaderId");
        // The voucher master is joined again on the abbreviation taken from inum, which supplies
        // RefAdjVType and RefAdjVName. An empty or unknown abbreviation gives NULLs, and
        // RefAdjVType then becomes 0.
        sb.AppendFormat(" )a ", sYear);
        sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt", sYear);
        // b is matched to c on the reference id, so a row of b appears once for each payment total
        // in c and only if that reference was paid in the selected month.
        sb.Append(")b on b.AdjustedRef = c.AdjustedRef");

        string strQuery = sb.ToString();
        // The query is run on the company's database.
        DataSet ds = objBLReg.GetData(strQuery, ref strErr, iCompId);
        // A missing DataSet is treated as the failure signal. Its error text and the text
        // collected from the earlier helper calls are logged and returned through strError, and
        // the method returns null.
        if (ds != null)
        {
          if (ds.Tables.Count > 0)
          {
            dt = ds.Tables[0];
          }
        }
        else
        {
          Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedCreditNotes - Query Error : " + strErr);
          strError = strErr;
          return null;
        }
      }
      catch (Exception ex)
      {
        Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedCreditNotes : " + ex.Message.ToString());
        strError = ex.Message;
        return null;
      }
      // Reached only after a successful call. The table holds whatever the query returned, and may
      // have no rows.
      return dt;
    }
  }
}
