using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// The query GetDetailsByVTForSI (BLPreferences.SelfInvoiceReturnsTax) runs for one invoice in year iYearId:
        /// one row per invoice and book with the voucher's abbreviation and name (sAbbr, sName),
        /// iVoucherType, InvoiceNo (abbreviation:number), iDate, InvoiceValue (the lines' amounts),
        /// PlaceofSupply and IsIGST (the voucher's header data, 0 where its table has no such
        /// column), SPReturnsType (1 sales, 2 purchases), the GST amounts summed over the lines
        /// from the voucher type's GST field mapping (a rate column "…Input", its amount "…Val"),
        /// and the footer round-off, other charges and discount with their footer flags, as the
        /// web part's own query (016's ClsTriggersW) gives them. Amounts are at the line's exchange
        /// rate unless the preferences report in the transaction currency; without screen fields
        /// the taxes are 0. iVtype -1: any voucher carrying the number, in book iBookNo when it is
        /// above 0, with no taxes. The caller runs the text as it is, so the texts go in escaped.
        /// </summary>
        public string GetDetailsByVTForSIQuery(int iCompId, int iYearId, int iVtype, string sVNO, List<GSTFieldsMapping> lstScreenFlds, string sBType, int iBookNo, ref string strError)
        {
            StringBuilder sbQuery = new StringBuilder();
            try
            {
                string sWhere = string.Format(" where h.sVoucherNo = '{0}' and d.iType = 0 and h.bVersion = 0 and h.bSuspended = 0 and d.iAuthStatus = 1", (sVNO ?? string.Empty).Replace("'", "''"))
                    + string.Format(" and exists (select 1 from cGST_Sections_{0} s where s.iVoucherType = h.iVoucherType and s.iNatureOfDocument = 1", iYearId)
                    + (string.IsNullOrEmpty(sBType) ? "" : " and s.sSectionName in ('" + string.Join("','", sBType.Split(new[] { "','" }, StringSplitOptions.None).Select(p => p.Replace("'", "''"))) + "')") + ")";
                string sFrom = string.Format(" from tCore_Header_{0} h join tCore_Data_{0} d on d.iHeaderId = h.iHeaderId join cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType", iYearId);
                string sKeys = "v.sAbbr, v.sName, h.iVoucherType, v.sAbbr + ':' + h.sVoucherNo InvoiceNo, h.iDate, ";
                string sSPType = "case when v.iVoucherType&0xff00 in (3328,7424,5632,6144,6912) then 1 when v.iVoucherType&0xff00 in (7936,8192,2304,2560,1280,768) then 2 end SPReturnsType";
                if (iVtype == -1)
                {
                    sbQuery.Append("select d.iBookNo, " + sKeys + "SUM(ABS(d.mAmount2)) InvoiceValue, 0 PlaceofSupply, 0 IsIGST, " + sSPType);
                    sbQuery.Append(", 0 IGSTAmount, 0 CGSTAmount, 0 SGSTAmount, 0 Cess, 0 TaxableValue, 0 RoundOff, 0 bFooterRoundOff, 0 OtherCharges, 0 bFooterOthChg, 0 Discount, 0 bFooterDiscount");
                    sbQuery.Append(sFrom + sWhere + (iBookNo > 0 ? " and d.iBookNo = " + iBookNo : ""));
                    sbQuery.Append(" group by d.iBookNo, v.sAbbr, v.sName, h.iVoucherType, h.sVoucherNo, h.iDate, v.iVoucherType");
                    return sbQuery.ToString();
                }

                // The mapped fields by parameter: the column (body TBD, footer TFT) and its level
                // (iHBSFM 4 the footer); the charges, discount and cess amounts count only at the
                // body or footer (3, 4).
                List<GSTFieldsMapping> lstFlds = GetVoucherMappingDatabyVtBt(iCompId, iVtype, "", iYearId, ref strError) ?? new List<GSTFieldsMapping>();
                Dictionary<string, GSTFieldsMapping> dicFld = new Dictionary<string, GSTFieldsMapping>();
                foreach (GSTFieldsMapping fld in lstFlds.Where(x => !string.IsNullOrEmpty(x.sColumn)))
                {
                    string sParam = (fld.sParameterName ?? "").Trim();
                    bool bLevel = fld.iHBSFM == 3 || fld.iHBSFM == 4;
                    if (!dicFld.ContainsKey(sParam) && (bLevel || !(sParam == "roundoff" || sParam == "OtherCharges" || sParam == "Discount" || sParam == "CesNonAdVal" || sParam == "StateCes" || sParam == "StateCesNonAdvlAmt")))
                    {
                        dicFld[sParam] = fld;
                    }
                }
                GSTPreferences objPref = GetPreferencesDetails(iCompId, iYearId, ref strError);
                string sFX = (objPref != null && objPref.bReportTransCurrency) ? "" : "ISNULL(mCurrency.fExchangeRate, 1) * ";
                Func<string, string> Rate = p => dicFld.ContainsKey(p) ? "ISNULL(" + (dicFld[p].sTableName + iYearId + "." + dicFld[p].sColumn).Replace("tCore_IndtaBodyScreenData_" + iYearId, "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId, "TFT") + ", 0)" : "0";
                Func<string, string> Amt = p => dicFld.ContainsKey(p) ? "CAST(" + sFX + Rate(p).Replace("Input", "Val") + " as decimal(20,2))" : "0";
                Func<string, bool> Footer = p => dicFld.ContainsKey(p) && dicFld[p].iHBSFM == 4;

                // Without a taxable-value column the taxable value is worked back from the tax:
                // 100 / rate * tax (IGST when its rate is above 0, else CGST + SGST).
                string sTaxable = dicFld.ContainsKey("txval") ? Amt("txval")
                    : string.Format("case when {0} > 0 then ISNULL(100 / NULLIF({0}, 0) * {1}, 0) else ISNULL(100 / NULLIF({2} + {3}, 0) * ({4} + {5}), 0) end", Rate("irt"), Amt("irt"), Rate("crt"), Rate("srt"), Amt("crt"), Amt("srt"));
                bool bPOS = false;
                DataSet dsPOS = objBLReg.GetData("select 1 from INFORMATION_SCHEMA.COLUMNS where COLUMN_NAME like '%PlaceofSupply%' and TABLE_NAME = @sTable", ref strError, iCompId, "@sTable", "tCore_HeaderData" + iVtype + "_" + iYearId);
                if (dsPOS == null)
                {
                    return string.Empty;
                }
                bPOS = dsPOS.Tables[0].Rows.Count > 0;

                bool bFooterOthChg = Footer("OtherCharges");
                sbQuery.Append("select iBookNo, sAbbr, sName, iVoucherType, InvoiceNo, iDate, SUM(InvoiceValue) InvoiceValue, PlaceofSupply, IsIGST, SPReturnsType, ");
                sbQuery.Append(lstScreenFlds.Count() == 0 ? "0 IGSTAmount, 0 CGSTAmount, 0 SGSTAmount, 0 Cess, 0 TaxableValue, "
                    : "SUM(IGSTAmount) IGSTAmount, SUM(CGSTAmount) CGSTAmount, SUM(SGSTAmount) SGSTAmount, SUM(Cess) Cess, SUM(TaxableValue) TaxableValue, ");
                sbQuery.Append("RoundOff, bFooterRoundOff, " + (bFooterOthChg ? "OtherCharges" : "SUM(OtherCharges) OtherCharges") + ", bFooterOthChg, Discount, bFooterDiscount from (");
                sbQuery.Append("select d.iBookNo, " + sKeys + "ABS(d.mAmount2) InvoiceValue, " + (bPOS ? "THD.PlaceofSupply, THD.IsIGST, " : "0 PlaceofSupply, 0 IsIGST, ") + sSPType + ", ");
                sbQuery.AppendFormat("{0} IGSTAmount, {1} CGSTAmount, {2} SGSTAmount, {3} TaxableValue, ", Amt("irt"), Amt("crt"), Amt("srt"), sTaxable);
                sbQuery.AppendFormat("{0} Cess, ", string.Join(" + ", new[] { Amt("csrt"), Amt("CesNonAdVal"), Amt("StateCes"), Amt("StateCesNonAdvlAmt") }));
                sbQuery.AppendFormat("{0} RoundOff, {1} bFooterRoundOff, ", Footer("roundoff") ? Amt("roundoff") : "0", Footer("roundoff") ? 1 : 0);
                sbQuery.AppendFormat("{0} OtherCharges, {1} bFooterOthChg, ", Amt("OtherCharges"), bFooterOthChg ? 1 : 0);
                sbQuery.AppendFormat("{0} Discount, {1} bFooterDiscount", Footer("Discount") ? Amt("Discount") : "0", Footer("Discount") ? 1 : 0);
                sbQuery.Append(sFrom);
                sbQuery.AppendFormat(" join tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId left join tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId left join tCore_Data_FX_{0} mCurrency on mCurrency.iBodyId = d.iBodyId", iYearId);
                if (bPOS)
                {
                    sbQuery.AppendFormat(" join tCore_HeaderData{0}_{1} THD on THD.iHeaderId = h.iHeaderId", iVtype, iYearId);
                }
                sbQuery.Append(sWhere + " and h.iVoucherType = " + iVtype);
                sbQuery.Append(") a group by iBookNo, sAbbr, sName, iVoucherType, InvoiceNo, iDate, PlaceofSupply, IsIGST, SPReturnsType, RoundOff, bFooterRoundOff, bFooterOthChg, Discount, bFooterDiscount" + (bFooterOthChg ? ", OtherCharges" : ""));
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetDetailsByVTForSIQuery : " + ex.Message);
                strError = ex.Message;
            }
            return sbQuery.ToString();
        }
    }
}
