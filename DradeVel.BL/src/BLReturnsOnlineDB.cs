/*
 * Builds and runs one SQL query that lists outward-supply invoice lines of a single voucher type,
 * then maps the rows into invoice objects. The voucher's field mappings are first turned into
 * year-qualified column names. These feed an innermost grouped select, three wrapping layers that
 * patch taxable and invoice values and classify each invoice, and a final row-numbering wrapper.
 * While the select is written, sParColumn collects every raw column used outside an aggregate so
 * it can be repeated in the GROUP BY. Which data call runs the query depends on ASP.NET hosting
 * and the preferred record count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Transactions;
using System.Web;
using FControls;
using Focus.CoreMasters.BL;
using Focus.Conn;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using Focus.GSTN.API;
using System.Data.SqlClient;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Returns one B2BB2CEXPInvoices per grouped inventory line of the voucher type in
        /// _InvoiceReturns.iVoucherType, limited by the date predicate in
        /// _InvoiceReturns.sStartEndDate. _Prefrences decides currency conversion, units and
        /// multi-entity filtering, and _InvoiceReturns supplies the field mappings, business type
        /// and extra SQL fragments. Failures do not throw. A null dataset copies the data layer's
        /// message into strError, and an exception copies its own message; both return an empty
        /// list. An empty result set also gives an empty list but leaves strError unchanged.
        /// </summary>
        public List<B2BB2CEXPInvoices> GetR1B2CPOSInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            List<B2BB2CEXPInvoices> lInvoices = new List<B2BB2CEXPInvoices>();

            try
            {
                // The year id comes from the company and is appended to nearly every table name
                // below, so year 3 reads tCore_Header_3, tCore_Data_3 and so on. Every table
                // queried therefore belongs to that one year.
                int iYearId = FConvert.GetYearId(iCompId);

                // Each of these holds a fully qualified rate column, or stays empty when the
                // mapping is missing. Later, the empty strings are what pick the zero-valued
                // branches of the select.
                string strIGST_String = string.Empty, strCGST_String = string.Empty, strSGST_String = string.Empty, strTxVal_String = string.Empty, strCess_String = string.Empty;

                // A b flag is set only when its field is mapped to the footer. A header mapping
                // fills the column name but leaves the flag false, and that changes how round off,
                // other charges and discount are selected later.
                bool bIsRoundOffEnabled = false, bIsOtherChargesEnabled = false, bIsDiscountEnabled = false, bIsCesNonAdvlValEnabled = false, bIsStateCesEnabled = false, bIsStateCesNonAdvlAmt = false;
                string sRoundOffColumn = string.Empty, sOtherChargesColumn = string.Empty, sDiscountColumn = string.Empty, sCesNonAdvlValueColumn = string.Empty;
                string sStateCesRateColumn = string.Empty, sStateCessAmtColumn = string.Empty;

                #region Mapping Fields

                // A null mapping list skips every lookup, and an empty list has the same effect:
                // all column strings stay empty.
                if (_InvoiceReturns.VoucherMapping != null)
                {
                    if (_InvoiceReturns.VoucherMapping.Count > 0)
                    {
                        // Trimming is done in place on the caller's mapping objects. This lets the
                        // exact-match filters below ignore stray spaces, and the caller sees the
                        // trimmed names afterwards.
                        _InvoiceReturns.VoucherMapping.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                        // The crt and srt mappings share one list, so each is looked up again by
                        // name below. For every parameter, only the first match is used when
                        // duplicates exist.
                        List<GSTFieldsMapping> CRT_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                        List<GSTFieldsMapping> IRT_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "irt").ToList();
                        List<GSTFieldsMapping> CSRT_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "csrt").ToList();
                        List<GSTFieldsMapping> Txval_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "txval").ToList();
                        List<GSTFieldsMapping> RoundOff_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList();
                        List<GSTFieldsMapping> OtherCharges_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                        List<GSTFieldsMapping> Discount_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "Discount").ToList();
                        List<GSTFieldsMapping> CesNonAdVal_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                        List<GSTFieldsMapping> StateCesNonAdvlAmt_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList();
                        List<GSTFieldsMapping> sStateCesNonAdvlAmt_Details = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                        if (CRT_Details.Count > 0)
                        {
                            if (CRT_Details.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(CRT_Details.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                            {
                                // The qualified name is sTableName, then the year id, then a dot
                                // and sColumn, so sTableName must end where the year number goes.
                                // For example, sTableName T_ with year 3 and column C gives T_3.C.
                                strCGST_String = CRT_Details.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + CRT_Details.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                            }
                            if (CRT_Details.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(CRT_Details.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                            {
                                strSGST_String = CRT_Details.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + CRT_Details.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                            }
                        }

                        if (IRT_Details.Count > 0)
                        {
                            // IGST, cess and taxable-value mappings are used whatever their iHBSFM
                            // source. Round off, other charges, discount and the cess amounts
                            // below are taken only from header or footer mappings.
                            if (!string.IsNullOrEmpty(IRT_Details.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                            {
                                strIGST_String = IRT_Details.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + IRT_Details.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                            }
                        }

                        if (CSRT_Details.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(CSRT_Details.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                            {
                                strCess_String = CSRT_Details.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + CSRT_Details.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                            }
                        }

                        if (Txval_Details.Count > 0)
                        {
                            // A mapped taxable-value column changes the later expressions:
                            // TaxableValue is read from that column directly instead of being
                            // derived from tax amounts and rates.
                            if (!string.IsNullOrEmpty(Txval_Details.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                            {
                                strTxVal_String = Txval_Details.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + Txval_Details.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                            }

                        }

                        if (RoundOff_Details.Count > 0)
                        {
                            // Only Header or Footer sources are accepted here. Any other source
                            // leaves sRoundOffColumn empty and the flag false, so RoundOff is
                            // selected as 0.
                            if (RoundOff_Details.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == (int)EventSource.Header || RoundOff_Details.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == (int)EventSource.Footer)
                            {
                                if (!string.IsNullOrEmpty(RoundOff_Details.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                                {
                                    sRoundOffColumn = RoundOff_Details.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." + RoundOff_Details.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                                }

                                // Only a footer mapping sets the flag that lets the select read
                                // the column. With a header mapping the column name is kept, but
                                // RoundOff is still selected as 0.
                                if (RoundOff_Details.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == (int)EventSource.Footer)
                                {
                                    bIsRoundOffEnabled = true;
                                }
                            }
                        }


                        if (OtherCharges_Details.Count > 0)
                        {
                            if (OtherCharges_Details.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == (int)EventSource.Header || OtherCharges_Details.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == (int)EventSource.Footer)
                            {
                                if (!string.IsNullOrEmpty(OtherCharges_Details.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                                {
                                    sOtherChargesColumn = OtherCharges_Details.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + "." + OtherCharges_Details.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                                }

                                // A footer other-charges mapping is read from the joined row. A
                                // header mapping keeps the flag false, and the select then sums
                                // the column over all body rows of the voucher instead.
                                if (OtherCharges_Details.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == (int)EventSource.Footer)
                                {
                                    bIsOtherChargesEnabled = true;
                                }
                            }
                        }



                        if (Discount_Details.Count > 0)
                        {
                            if (Discount_Details.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == (int)EventSource.Header || Discount_Details.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == (int)EventSource.Footer)
                            {
                                if (!string.IsNullOrEmpty(Discount_Details.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                                {
                                    sDiscountColumn = Discount_Details.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + "." + Discount_Details.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                                }

                                // Discount, like round off, is taken from its column only when
                                // mapped to the footer. A header mapping yields a zero Discount.
                                if (Discount_Details.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == (int)EventSource.Footer)
                                {
                                    bIsDiscountEnabled = true;
                                }
                            }
                        }

                        if (CesNonAdVal_Details.Count > 0)
                        {
                            if (CesNonAdVal_Details.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == (int)EventSource.Header || CesNonAdVal_Details.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == (int)EventSource.Footer)
                            {
                                if (!string.IsNullOrEmpty(CesNonAdVal_Details.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                                {
                                    sCesNonAdvlValueColumn = CesNonAdVal_Details.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." + CesNonAdVal_Details.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                                }

                                // The non-ad-valorem cess and both state cess mappings are not
                                // gated by their footer flags later. Only a non-empty column name
                                // decides whether they join the Cess total.
                                if (CesNonAdVal_Details.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == (int)EventSource.Footer)
                                {
                                    bIsCesNonAdvlValEnabled = true;
                                }
                            }
                        }


                        if (StateCesNonAdvlAmt_Details.Count > 0)
                        {
                            if (StateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == (int)EventSource.Header || StateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == (int)EventSource.Footer)
                            {
                                if (!string.IsNullOrEmpty(StateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                                {
                                    sStateCesRateColumn = StateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." + StateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                                }

                                if (StateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == (int)EventSource.Footer)
                                {
                                    bIsStateCesEnabled = true;
                                }
                            }
                        }


                        if (sStateCesNonAdvlAmt_Details.Count > 0)
                        {
                            if (sStateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == (int)EventSource.Header || sStateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == (int)EventSource.Footer)
                            {
                                if (!string.IsNullOrEmpty(sStateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                                {
                                    sStateCessAmtColumn = sStateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." + sStateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                                }

                                if (sStateCesNonAdvlAmt_Details.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == (int)EventSource.Footer)
                                {
                                    bIsStateCesNonAdvlAmt = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a mapping list, every column string stays empty. The query still
                    // runs but selects zero rates and amounts, and the wrapping layers then fall
                    // back to gross values for TaxableValue.
                    lInvoices = new List<B2BB2CEXPInvoices>();
                }
                #endregion

                // sParColumn starts empty, and every piece added to it begins with a comma.
                string sParColumn = string.Empty, strQuery = string.Empty;

                #region Ship Address

                //When iShipAddIsASeperateMaster and sShipAddIsASeperateMasterName are set, the GSTIN is taken from that separate shipping address master through the given tag.

                int iShipAddIsASeperateMaster = _InvoiceReturns.iShipAddIsASeperateMaster;
                // A positive tag number together with a master name adds a join to that shipping
                // master through the matching iTag column of tCore_Data_Tags. GSTIN is then taken
                // from that master.
                string sShipAddIsASeperateMasterName = _InvoiceReturns.sShipAddIsASeperateMasterName;
                string sMasterWhere = string.Empty;
                // sWhereCondition is appended after all other WHERE conditions with no separator,
                // so it must start with a connective such as AND. It is also used as a format
                // string, so any literal braces in it must be doubled.
                if(!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sMasterWhere = _InvoiceReturns.sWhereCondition;
                }

                #endregion

                // The query text is written outside in. The outermost select comes first, and each
                // FROM ( opens the next layer; all are closed together by )a )b )c after the GROUP
                // BY. Each wrapping layer names its columns explicitly, so a new column must be
                // added to every layer to reach the result.
                StringBuilder strBuilder = new StringBuilder();

                #region Master Query

                strBuilder.AppendFormat("SELECT NumericPrefix,iHeaderId,VName,VType,InvNo,ValidCustomerType,iAccountType,ProdCategory,ProdType,Document,TypeofTaxpayers,InvDate,GSTIN,ValidGSTIN,ValidProduct");
                strBuilder.AppendFormat(",CustomerVendor,SalesPurAccount,CustomerVendorCode,SalesPurAccountCode,NetInvValue,ValidInvValue,ReverseCharge,PlaceofSupply,iPlaceofSupply,BusinessType,EcomType,EcomTIN");
                strBuilder.AppendFormat(",ValidPlaceofSupply,InvType,ExportType,PortCode,ValidPortCode,ShippingBillNo,ValidShippingBillNo,ShippingBillDate,Units,FUnits,Quantity,HSN,Product,ProductCode,Gross,IndtaGross,OriginalInvNo,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,OriginalInvDate,NatureofDocument,iStatus");
                // In the outermost layer InvValue is the per-invoice total. The window SUM over
                // PARTITION BY InvNo adds every line with the same voucher number and repeats the
                // total on each line, so lines of 1180 and 2360 both show 3540.
                strBuilder.AppendFormat(",IGST,CGST,SGST,Rate,ValidRate,CessRate,RoundOff,OtherCharges,Discount,CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,CAST(ISNULL(sum(InvValue) over (PARTITION BY InvNo),0) as decimal(20, 2)) InvValue");
                // BLSBusinessType is B2CS whenever iPlaceofSupply equals the preferred place of
                // supply. Otherwise the invoice total decides: B2CL above 250000 or below -250000,
                // B2CS in between. A total of 300000 therefore gives B2CL for another place of
                // supply and B2CS for the preferred one.
                strBuilder.AppendFormat(",CASE WHEN (ISNULL(iPlaceofSupply,0) = {0}) THEN 'B2CS' WHEN ((CAST(ISNULL(sum(InvValue) over (PARTITION BY InvNo),0) as decimal(20, 2)) > 250000) OR (CAST(ISNULL(sum(InvValue) over (PARTITION BY InvNo),0) as decimal(20, 2)) < -250000)) THEN 'B2CL' ELSE 'B2CS' END as BLSBusinessType", _InvoiceReturns.iPrefPlaceofSupply);
                strBuilder.AppendFormat(",iFilingStatus");
                strBuilder.AppendFormat(" FROM (");

                strBuilder.AppendFormat("SELECT NumericPrefix,iHeaderId,VName,VType,InvNo,ValidCustomerType,iAccountType,ProdCategory,ProdType,Document,TypeofTaxpayers,InvDate,GSTIN,ValidGSTIN,ValidProduct");
                strBuilder.AppendFormat(",CustomerVendor,SalesPurAccount,CustomerVendorCode,SalesPurAccountCode,NetInvValue,ValidInvValue,ReverseCharge,PlaceofSupply,iPlaceofSupply,BusinessType,EcomType,EcomTIN");
                strBuilder.AppendFormat(",ValidPlaceofSupply,InvType,ExportType,PortCode,ValidPortCode,ShippingBillNo,ValidShippingBillNo,ShippingBillDate,Units,FUnits,Quantity,HSN,Product,ProductCode,Gross,IndtaGross,OriginalInvNo,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,OriginalInvDate,NatureofDocument,iStatus");
                strBuilder.AppendFormat(",IGST,CGST,SGST,Rate,ValidRate,CessRate,RoundOff,OtherCharges,Discount,CGSTAmount,SGSTAmount,IGSTAmount,Cess");
                // In this layer a mapped taxable-value column is passed through as is. Without
                // one, a zero TaxableValue falls back first to a positive IndtaGross, then to a
                // positive Gross, and otherwise stays as it was.
                if (!string.IsNullOrEmpty(strTxVal_String))
                {
                    strBuilder.AppendFormat(",TaxableValue");
                }
                else
                {
                    strBuilder.AppendFormat(",CASE WHEN (CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) = 0) THEN (CASE WHEN (CAST(ISNULL(IndtaGross,0) as decimal(20, 2)) > 0) THEN IndtaGross ELSE (CASE WHEN (CAST(ISNULL(Gross,0) as decimal(20, 2)) > 0) THEN Gross ELSE TaxableValue END) END) ELSE TaxableValue END as TaxableValue");
                }
                // InvValue uses the same fallback chain, so a line whose TaxableValue is zero
                // takes IndtaGross or Gross as its value. A non-zero TaxableValue keeps the
                // InvValue computed further in.
                strBuilder.AppendFormat(",CASE WHEN (CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) = 0) THEN (CASE WHEN (CAST(ISNULL(IndtaGross,0) as decimal(20, 2)) > 0) THEN IndtaGross ELSE (CASE WHEN (CAST(ISNULL(Gross,0) as decimal(20, 2)) > 0) THEN Gross ELSE InvValue END) END) ELSE InvValue END as InvValue");
                strBuilder.AppendFormat(",iFilingStatus");
                strBuilder.AppendFormat(" FROM (");

                strBuilder.AppendFormat("SELECT NumericPrefix,iHeaderId,VName,VType,InvNo,ValidCustomerType,iAccountType,ProdCategory,ProdType,Document,TypeofTaxpayers,InvDate,GSTIN,ValidGSTIN,ValidProduct");
                strBuilder.AppendFormat(",CustomerVendor,SalesPurAccount,CustomerVendorCode,SalesPurAccountCode,NetInvValue,ValidInvValue,ReverseCharge,PlaceofSupply,iPlaceofSupply,BusinessType,EcomType,EcomTIN");
                strBuilder.AppendFormat(",ValidPlaceofSupply,InvType,ExportType,PortCode,ValidPortCode,ShippingBillNo,ValidShippingBillNo,ShippingBillDate,Units,FUnits,Quantity,HSN,Product,ProductCode,Gross,IndtaGross,OriginalInvNo,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,OriginalInvDate,NatureofDocument,iStatus");
                strBuilder.AppendFormat(",IGST,CGST,SGST,Rate,ValidRate,CessRate,RoundOff,OtherCharges,Discount");

                // This layer, just outside the innermost select, zeroes each tax amount for the
                // Exempted, Non-GST and Nil category labels built in the innermost select. Those
                // lines contribute no tax even if amounts were posted.
                strBuilder.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE CGSTAmount END as CGSTAmount");
                strBuilder.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE SGSTAmount END as SGSTAmount");
                strBuilder.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE IGSTAmount END as IGSTAmount");
                strBuilder.AppendFormat(",CASE WHEN (ISNULL(ProdCategory,'') = 'Exempted' OR ISNULL(ProdCategory,'') = 'Non-GST' OR ISNULL(ProdCategory,'') = 'Nil') THEN 0.00 ELSE Cess END as Cess");

                // When TaxableValue and Rate are both zero, TaxableValue takes InvValue. When Rate
                // is zero but TaxableValue is not, InvValue takes TaxableValue. A zero-rated line
                // with TaxableValue 500 and InvValue 520 therefore ends with both at 500.
                strBuilder.AppendFormat(",CASE WHEN ((CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) = 0) AND (CAST(ISNULL(Rate,0) as decimal(20, 2)) = 0)) THEN InvValue ELSE TaxableValue END as TaxableValue");
                strBuilder.AppendFormat(",CASE WHEN ((CAST(ISNULL(Rate,0) as decimal(20, 2)) = 0) AND (CAST(ISNULL(TaxableValue,0) as decimal(20, 2)) <> 0)) THEN TaxableValue ELSE InvValue END as InvValue");
                strBuilder.AppendFormat(",iFilingStatus");
                strBuilder.AppendFormat(" FROM (");

                // NumericPrefix is 1 when the voucher number contains no character outside 0-9.
                // For example, 1045 gives 1 and INV1045 gives 0.
                strBuilder.AppendFormat(@"SELECT CASE WHEN (tCore_Header_{0}.sVoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // ValidCustomerType is 1 only for book-account types 5, 6 and 7. The year argument
                // is unused because this text has no placeholder.
                strBuilder.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,bookac.iAccountType,", iYearId);
                // ProductCategory numbers are turned into the text labels that the wrapping layers
                // test. A null or 0 category counts as Normal, and any number outside 0 to 5
                // becomes an empty string.
                strBuilder.AppendFormat(@" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                // With HSN-based item types on, a product is a Service when its HSN/SAC starts
                // with 99; CHARINDEX returning 1 means a match at the first position. Otherwise
                // iProductType 1 marks a Service.
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    strBuilder.AppendFormat(@" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    strBuilder.AppendFormat(@" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }

                // The business type is embedded as a string literal with its single quotes
                // doubled. A null business type becomes an empty Document value.
                strBuilder.AppendFormat("'" + (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''") + "' Document,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");

                // bFocusOnlineReport picks which date function formats InvDate. OriginalInvDate
                // below follows the same choice, so both dates share one format.
                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    strBuilder.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    strBuilder.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }

                if (iShipAddIsASeperateMaster > 0 && !String.IsNullOrWhiteSpace(sShipAddIsASeperateMasterName))
                {
                    strBuilder.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    // With a separate shipping master, the shipping master's GSTIN is used unless
                    // its code is NA, in which case the book account's GSTIN applies. For B2B,
                    // ValidGSTIN is 1 when that GSTIN is present, and products of category 4 also
                    // count as valid.
                    if (_InvoiceReturns.sBusinessType == "B2B")
                    {
                        strBuilder.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        strBuilder.Append(@"CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        // For B2C the GSTIN test is reversed: ValidGSTIN is 1 only when the chosen
                        // GSTIN is empty.
                        strBuilder.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                        strBuilder.Append(@"CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        // For any other business type, the header's ex_tp decides. A value of 0, 1
                        // or null requires an empty GSTIN for ValidGSTIN 1; any other value
                        // requires a GSTIN to be present.
                        strBuilder.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) ELSE (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) END as ValidGSTIN, ");
                        strBuilder.Append(@"CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                else
                {
                    // Without a separate shipping master, the same three business-type rules apply
                    // to the book account's GSTIN alone.
                    if (_InvoiceReturns.sBusinessType == "B2B")
                    {
                        strBuilder.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        strBuilder.Append(@"CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        strBuilder.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN, ");
                        strBuilder.Append(@"CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        strBuilder.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        strBuilder.Append(@"CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }

                strBuilder.AppendFormat(@"");

                // With bReportTransCurrency the amounts are used as stored on the line. The else
                // branch multiplies every amount by the line's exchange rate, treating a missing
                // rate as 1. Rate percentages are not converted in either branch.
                if (_Prefrences.bReportTransCurrency)
                {

                    // The branches are tried in this order: all three rate columns, IGST alone,
                    // CGST with SGST, then none. A CGST mapping without SGST, or the reverse,
                    // falls through to the zero branch unless IGST is mapped. Each amount column
                    // is the rate column with Input replaced by Val anywhere in its qualified
                    // name.
                    if ((!string.IsNullOrEmpty(strCGST_String) && !string.IsNullOrEmpty(strSGST_String)) && !string.IsNullOrEmpty(strIGST_String))
                    {
                        strBuilder.AppendFormat(@"CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST_String + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST_String + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        // Rate is the IGST rate when that is positive, and otherwise CGST plus
                        // SGST, for example 9 + 9 = 18.
                        strBuilder.AppendFormat(@"CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCGST_String + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST_String + ",0) as decimal(10,3))) END as Rate,");
                        // ValidRate is 1 only when the rate is exactly one of the listed values.
                        // CGST and SGST are added at five decimals first, so 2.5 + 2.5 passes as
                        // 5.00 while 9 + 8 = 17 fails.
                        strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCGST_String + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSGST_String + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(strTxVal_String))
                        {
                            // Without a taxable-value column, TaxableValue is derived from the
                            // tax: 100 divided by the summed rate, times the summed tax amount.
                            // For a one-line group with IGST 18 and amount 180, that is 100 / 18 ×
                            // 180 = 1000, subject to the decimal casts. NULLIF turns a zero sum
                            // into NULL, so the result becomes NULL and ISNULL then returns 0.
                            strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                            // When all three rates are zero, InvValue is mAmount2 negated.
                            // Otherwise it is the tax amounts plus the derived taxable value. For
                            // CGST and SGST of 9 each with amounts 90 and 90, the derived value is
                            // 100 / 18 × 180 = 1000, so InvValue is 90 + 90 + 1000 = 1180.
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strIGST_String + ",0) + ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast( SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable-value column, InvValue is that column's Val
                            // amount plus the tax amount, for example 1000 + 180 = 1180, with no
                            // derivation. The zero-rate case still uses the negated mAmount2.
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strIGST_String + ",0) + ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        // sParColumn collects every raw column referenced outside SUM, rates and
                        // amounts alike. SQL Server requires those expressions in the GROUP BY
                        // once the select contains aggregates.
                        sParColumn = sParColumn + ",ISNULL(" + strIGST_String + ",0),ISNULL(" + strCGST_String + ",0),ISNULL(" + strSGST_String + ",0),ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0),ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0),ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIGST_String))
                    {
                        strBuilder.AppendFormat(@"CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat("CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) Rate,");
                        strBuilder.AppendFormat("CASE WHEN (CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(strTxVal_String))
                        {
                            strBuilder.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                            strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        sParColumn = sParColumn + ",ISNULL(" + strIGST_String + ",0),ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCGST_String) && !string.IsNullOrEmpty(strSGST_String))
                    {
                        strBuilder.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST_String + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST_String + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat("CAST(ISNULL(" + strCGST_String + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST_String + ",0) as decimal(10,3)) Rate,");
                        strBuilder.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + strCGST_String + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSGST_String + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(strTxVal_String))
                        {
                            strBuilder.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        sParColumn = sParColumn + ",ISNULL(" + strCGST_String + ",0),ISNULL(" + strSGST_String + ",0),ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0),ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // With no tax columns mapped, all tax fields, Rate and InvValue are zero
                        // and ValidRate is 0. The wrapping layers then fill TaxableValue and
                        // InvValue from IndtaGross or Gross.
                        strBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    // TaxableValue is emitted exactly once on every path. It is written here when
                    // a taxable-value column is mapped, inside the tax branches when it is not,
                    // and by the next condition when nothing at all is mapped.
                    if (!string.IsNullOrEmpty(strTxVal_String))
                    {
                        strBuilder.AppendFormat("CAST(ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                        sParColumn = sParColumn + ",ISNULL(" + strTxVal_String.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(strCGST_String) && string.IsNullOrEmpty(strSGST_String) && string.IsNullOrEmpty(strIGST_String) && string.IsNullOrEmpty(strTxVal_String))
                    {
                        strBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }


                    // Each bFooter flag records whether its value came from a footer mapping. The
                    // flags are emitted even when the value itself is zero.
                    if (bIsRoundOffEnabled)
                    {
                        if (!string.IsNullOrEmpty(sRoundOffColumn))
                        {
                            strBuilder.AppendFormat("CAST(ISNULL(" + sRoundOffColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            sParColumn = sParColumn + ",ISNULL(" + sRoundOffColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strBuilder.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }

                        strBuilder.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strBuilder.Append("0 bFooterRoundOff,");
                    }


                    if (!string.IsNullOrEmpty(sOtherChargesColumn))
                    {
                        if (bIsOtherChargesEnabled)
                        {
                            strBuilder.AppendFormat("CAST(ISNULL(" + sOtherChargesColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            sParColumn = sParColumn + ",ISNULL(" + sOtherChargesColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // A header-mapped other-charges column is summed over every body row
                            // of the same header in a correlated subquery. The qualifier
                            // tCore_IndtaBodyScreenData_ plus the year is rewritten to the alias
                            // idoth, so the rewrite applies only when the mapping names that
                            // table; any other table keeps its qualifier.
                            strBuilder.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherChargesColumn.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                        }
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }

                    if (bIsOtherChargesEnabled)
                    {
                        strBuilder.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strBuilder.Append("0 bFooterOthChg,");
                    }

                    if (!string.IsNullOrEmpty(sDiscountColumn))
                    {
                        if (bIsDiscountEnabled)
                        {
                            // A footer discount is negated, so a stored 50 appears as -50.
                            strBuilder.AppendFormat("CAST(ISNULL(" + sDiscountColumn.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                            sParColumn = sParColumn + ",ISNULL(" + sDiscountColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }

                    if (bIsDiscountEnabled)
                    {
                        strBuilder.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strBuilder.Append("0 bFooterDiscount,");
                    }

                    // Cess is the sum of every mapped cess amount: the cess column, the
                    // non-ad-valorem cess, the state cess and the state cess amount, each cast to
                    // two decimals. With cess 10 and state cess 5, the text is (a + b) and Cess is
                    // 15. CessRate and StateCesRate carry the rate columns themselves.
                    List<string> sCesList = new List<string>();
                    if (!string.IsNullOrEmpty(strCess_String))
                    {
                        sCesList.Add("CAST(ISNULL(" + strCess_String.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strBuilder.Append("CAST(ISNULL(" + strCess_String + ",0) as decimal(20,2)) CessRate,");
                        sParColumn = sParColumn + ",ISNULL(" + strCess_String + ",0),ISNULL(" + strCess_String.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(sCesNonAdvlValueColumn))
                    {
                        sCesList.Add("CAST(ISNULL(" + sCesNonAdvlValueColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sParColumn = sParColumn + ",ISNULL(" + sCesNonAdvlValueColumn.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(sStateCesRateColumn))
                    {
                        sCesList.Add("CAST(ISNULL(" + sStateCesRateColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strBuilder.Append("CAST(ISNULL(" + sStateCesRateColumn + ",0) as decimal(20,2)) StateCesRate,");
                        sParColumn = sParColumn + ",ISNULL(" + sStateCesRateColumn + ",0),ISNULL(" + sStateCesRateColumn.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }
                    if (!string.IsNullOrEmpty(sStateCessAmtColumn))
                    {
                        sCesList.Add("CAST(ISNULL(" + sStateCessAmtColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sParColumn = sParColumn + ",ISNULL(" + sStateCessAmtColumn.Replace("Input", "Val") + ",0)";
                    }
                    if (sCesList.Count > 0)
                    {
                        string strCesListTotal = "(" + string.Join(" + ", sCesList) + ")";
                        strBuilder.AppendFormat("{0} Cess,", strCesListTotal);
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    // The exchange-rate column is added to the GROUP BY list in both currency
                    // branches.
                    sParColumn += ",mCurrency.fExchangeRate";
                }
                else
                {
                    if ((!string.IsNullOrEmpty(strCGST_String) && !string.IsNullOrEmpty(strSGST_String)) && !string.IsNullOrEmpty(strIGST_String))
                    {
                        // Here each amount is ISNULL(fExchangeRate, 1) times the stored amount. An
                        // IGST amount of 90 at exchange rate 2 becomes 180, and a line without a
                        // currency row keeps 90.
                        strBuilder.AppendFormat(@"CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST_String + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST_String + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat(@"CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCGST_String + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST_String + ",0) as decimal(10,3))) END as Rate,");
                        strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCGST_String + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSGST_String + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(strTxVal_String))
                        {
                            // In the derived TaxableValue only the summed amount is converted,
                            // never the rates. For IGST 18, amount 90 and exchange rate 2, the
                            // result is 100 / 18 × (2 × 90) = 1000.
                            strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strIGST_String + ",0) + ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) *  SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // The taxable-value column is converted by the same exchange rate as
                            // the tax amounts before they are added together.
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strIGST_String + ",0) + ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGST_String + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        sParColumn = sParColumn + ",ISNULL(" + strIGST_String + ",0),ISNULL(" + strCGST_String + ",0),ISNULL(" + strSGST_String + ",0),ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0),ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0),ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIGST_String))
                    {
                        strBuilder.AppendFormat(@"CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat("CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) Rate,");
                        strBuilder.AppendFormat("CASE WHEN (CAST(ISNULL(" + strIGST_String + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(strTxVal_String))
                        {
                            strBuilder.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                            strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strIGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strBuilder.AppendFormat("CASE WHEN (ISNULL(" + strIGST_String + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        sParColumn = sParColumn + ",ISNULL(" + strIGST_String + ",0),ISNULL(" + strIGST_String.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCGST_String) && !string.IsNullOrEmpty(strSGST_String))
                    {
                        strBuilder.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST_String + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST_String + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat("CAST(ISNULL(" + strCGST_String + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST_String + ",0) as decimal(10,3)) Rate,");
                        strBuilder.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + strCGST_String + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSGST_String + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(strTxVal_String))
                        {
                            strBuilder.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + strCGST_String + ") as decimal(20, 2)) + cast(SUM(" + strSGST_String + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST_String.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST_String.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strCGST_String + ",0) + ISNULL(" + strSGST_String + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                        }
                        sParColumn = sParColumn + ",ISNULL(" + strCGST_String + ",0),ISNULL(" + strSGST_String + ",0),ISNULL(" + strCGST_String.Replace("Input", "Val") + ",0),ISNULL(" + strSGST_String.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    if (!string.IsNullOrEmpty(strTxVal_String))
                    {
                        strBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal_String.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                        sParColumn = sParColumn + ",ISNULL(" + strTxVal_String.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(strCGST_String) && string.IsNullOrEmpty(strSGST_String) && string.IsNullOrEmpty(strIGST_String) && string.IsNullOrEmpty(strTxVal_String))
                    {
                        strBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }


                    if (bIsRoundOffEnabled)
                    {
                        if (!string.IsNullOrEmpty(sRoundOffColumn))
                        {
                            strBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            sParColumn = sParColumn + ",ISNULL(" + sRoundOffColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strBuilder.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }

                        strBuilder.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strBuilder.Append("0 bFooterRoundOff,");
                    }

                    if (!string.IsNullOrEmpty(sOtherChargesColumn))
                    {
                        if (bIsOtherChargesEnabled)
                        {
                            strBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChargesColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            sParColumn = sParColumn + ",ISNULL(" + sOtherChargesColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // The correlated other-charges sum is multiplied as a whole by the
                            // outer line's exchange rate.
                            strBuilder.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherChargesColumn.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                        }
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }

                    if (bIsOtherChargesEnabled)
                    {
                        strBuilder.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strBuilder.Append("0 bFooterOthChg,");
                    }

                    if (!string.IsNullOrEmpty(sDiscountColumn))
                    {
                        if (bIsDiscountEnabled)
                        {
                            // The discount is converted first and then negated, so 50 at rate 2
                            // becomes -100.
                            strBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountColumn.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                            sParColumn = sParColumn + ",ISNULL(" + sDiscountColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }

                    if (bIsDiscountEnabled)
                    {
                        strBuilder.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strBuilder.Append("0 bFooterDiscount,");
                    }

                    List<string> sCesList = new List<string>();
                    if (!string.IsNullOrEmpty(strCess_String))
                    {
                        // The converted cess amounts are added together as in the other branch,
                        // while the cess rates stay unconverted.
                        sCesList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCess_String.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strBuilder.Append("CAST(ISNULL(" + strCess_String + ",0) as decimal(20,2)) CessRate,");
                        sParColumn = sParColumn + ",ISNULL(" + strCess_String + ",0),ISNULL(" + strCess_String.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }

                    if (!string.IsNullOrEmpty(sCesNonAdvlValueColumn))
                    {
                        sCesList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesNonAdvlValueColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sParColumn = sParColumn + ",ISNULL(" + sCesNonAdvlValueColumn.Replace("Input", "Val") + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sStateCesRateColumn))
                    {
                        sCesList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesRateColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strBuilder.Append("CAST(ISNULL(" + sStateCesRateColumn + ",0) as decimal(20,2)) StateCesRate,");
                        sParColumn = sParColumn + ",ISNULL(" + sStateCesRateColumn + ",0),ISNULL(" + sStateCesRateColumn.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }

                    if (!string.IsNullOrEmpty(sStateCessAmtColumn))
                    {
                        sCesList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessAmtColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sParColumn = sParColumn + ",ISNULL(" + sStateCessAmtColumn.Replace("Input", "Val") + ",0)";
                    }
                    if (sCesList.Count > 0)
                    {
                        string strCesListTotal = "(" + string.Join(" + ", sCesList) + ")";
                        strBuilder.AppendFormat("{0} Cess,", strCesListTotal);
                    }
                    else
                    {
                        strBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    sParColumn += ",mCurrency.fExchangeRate";
                }

                // CustomerVendor comes from bookac, which is the book account or, for sub-ledger
                // vouchers, the sub-ledger master. SalesPurAccount comes from the account in the
                // line's iCode.
                strBuilder.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,", iYearId);
                // NetInvValue is the absolute line amount, so the sign of mAmount2 does not affect
                // it.
                strBuilder.AppendFormat(" ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) NetInvValue,", iYearId);
                // ValidInvValue is 1 when the absolute amount is positive or the line's serial
                // number is above 0.
                strBuilder.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                strBuilder.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                // PlaceofSupply text is produced only for a positive TIN. iPlaceofSupply turns an
                // empty TIN into 0, and it is the value the outer B2CS comparison uses.
                strBuilder.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply ");
                strBuilder.AppendFormat(@" ");

                // sDataColumns is inserted as is after the place-of-supply columns and must be a
                // comma-separated column list; when blank, only the separating comma is written.
                // It is trimmed before the check, so a null value throws and is reported through
                // strError. It is also used as a format string.
                if (!String.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    strBuilder.AppendFormat(_InvoiceReturns.sDataColumns + ",");
                }
                else
                {
                    strBuilder.AppendFormat( ",");
                }

                // bReportUOM selects the base-unit quantity and the product's default base unit;
                // otherwise the entered quantity and its unit are used. B2C negates the quantity,
                // so a stored -3 shows as 3, while other types take the absolute value.
                if (_Prefrences.bReportUOM)
                {
                    strBuilder.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                    if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        strBuilder.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strBuilder.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    strBuilder.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                    if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        strBuilder.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strBuilder.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }

                strBuilder.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) Gross,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) IndtaGross,", iYearId);
                // A non-empty RefDoc marks the line as amended and supplies OriginalInvNo.
                // SuspendedDoc follows the header's bSuspended flag.
                strBuilder.AppendFormat("ISNULL(theader.RefDoc,'') OriginalInvNo,CASE WHEN (ISNULL(theader.RefDoc,'') <> '') THEN 1 ELSE 0 END AS AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                // OriginalMonthName and OriginalMonth are blank when RefDate is 0 or null.
                // Otherwise they give the reference date's upper-case month name and its two-digit
                // month.
                strBuilder.AppendFormat("case when (ISNULL(theader.RefDate,0) <> 0) then UPPER(datename(month,  dbo.fGST_IntToDate(theader.RefDate))) else '' end as OriginalMonthName,case when (ISNULL(theader.RefDate,0) <> 0) then FORMAT(CONVERT(date,dbo.fGST_IntToDate(theader.RefDate), 105),'MM') else '' end as OriginalMonth,");
                // AmendedDocDiffMonth is 1 only when the invoice date is later than RefDate and
                // the two month numbers differ, as with a March invoice referring to February.
                // Only the month is compared, so a reference in the same month of an earlier year
                // gives 0.
                strBuilder.AppendFormat("CASE WHEN (ISNULL(theader.RefDate,0) <> 0) THEN (CASE WHEN (((ISNULL(tCore_Header_{0}.iDate, 0)) > (ISNULL(theader.RefDate,0))) AND ((ISNULL(FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'MM'),0)) <> (ISNULL(FORMAT(CONVERT(date,dbo.fGST_IntToDate(theader.RefDate), 105),'MM'),0))))  THEN 1 ELSE 0 END) ELSE 0 END AS AmendedDocDiffMonth,", iYearId);

                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    strBuilder.AppendFormat(" dbo.fGST_GetDate(theader.RefDate) OriginalInvDate,");
                }
                else
                {
                    strBuilder.AppendFormat(" dbo.fGST_GetDateMonth(theader.RefDate) OriginalInvDate,");
                }

                // These header columns are used without aggregation above, so they are grouped on
                // as well.
                sParColumn += string.Format(",theader.RefDoc,theader.RefDate,tCore_Header_{0}.bSuspended", iYearId);

                // iFilingStatus keeps bits 4 to 7 of iGSTFlag, shifted down. For iGSTFlag 0x35 the
                // mask gives 0x30, and 48 / 16 = 3.
                strBuilder.Append("ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus,");
                strBuilder.Append("'Outward Supply' NatureofDocument,1 iStatus");
                strBuilder.AppendFormat(" ");
                // Inner joins to tCore_Data, cCore_Vouchers and tCore_Indta keep only lines that
                // have an inventory row. All other joins are LEFT joins that may yield NULLs,
                // which the select handles with ISNULL.
                strBuilder.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strBuilder.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strBuilder.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);

                // The header-data and body-data tables exist per voucher type, so their names
                // carry iVoucherType as well as the year. Voucher type V in year 3 reads
                // tCore_HeaderDataV_3.
                strBuilder.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                strBuilder.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                // For sub-ledger vouchers, bookac is the sub-ledger master reached through tag
                // column iTag50; otherwise it is the account in iBookNo. The filters and GSTIN
                // rules read bookac in both cases.
                if (_InvoiceReturns.bSubLedger)
                {
                    strBuilder.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strBuilder.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    strBuilder.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                strBuilder.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                strBuilder.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strBuilder.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // mCurrency supplies fExchangeRate per body line. A missing row leaves it NULL,
                // which the conversion expressions treat as 1.
                strBuilder.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strBuilder.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strBuilder.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                strBuilder.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // Place of supply is resolved through the header-data table. A voucher without one
                // gets an empty PlaceofSupply and an iPlaceofSupply of 0.
                strBuilder.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply");

                // This join, the shipAcct columns in the select and the shipAcct columns in the
                // GROUP BY are all guarded by the ship-master test and must stay in step. The join
                // also adds a filter requiring shipAcct.iTreeId to be 0 or null.
                if (iShipAddIsASeperateMaster > 0 && !String.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    strBuilder.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strBuilder.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShipAddIsASeperateMasterName, iShipAddIsASeperateMaster);
                    sMasterWhere += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                strBuilder.AppendFormat(" ");

                // sStartEndDate is inserted as a complete SQL predicate. iVoucherType limits
                // headers to the one voucher type whose per-type tables were joined.
                strBuilder.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} ", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);

                string sQuery = string.Empty;
                // The filing-status filter is added only when returns are not enabled, and it
                // keeps lines whose status bits equal iFilingStatus or 6. sQuery is passed by
                // reference here and is reused later to carry the data layer's error text.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref sQuery))
                {
                    strBuilder.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + _InvoiceReturns.iFilingStatus.ToString() + ",6))", iYearId);
                }
                // Only lines with iAuthStatus 1 and headers with bVersion 0 are read.
                strBuilder.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearId);
                // The sales account, product and book account must have an iTreeId of 0 or null. A
                // missing product or account also passes, because ISNULL turns its value into 0.
                strBuilder.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                // Entity filtering applies only when the preference tag and the entity master id
                // are both positive. A group id list, when given, takes the place of the single
                // id.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (String.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        strBuilder.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        // Only digits and commas survive, so an input of "12, 15;x" becomes
                        // "12,15". The IN form is chosen when the original text contains a comma,
                        // the equality form otherwise.
                        string sEntityIds = new string(_InvoiceReturns.sMultiEntityGroupMasterIds.Where(ch => char.IsDigit(ch) || ch == ',').ToArray());
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            strBuilder.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, sEntityIds);
                        }
                        else
                        {
                            strBuilder.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, sEntityIds);
                        }
                    }
                }
                // Caller conditions and the ship-master iTreeId filter come last, and a null
                // sMasterWhere appends nothing.
                strBuilder.AppendFormat(sMasterWhere ?? "");

                #endregion

                #region Group By

                // The GROUP BY merges lines that match on every listed column, and their SUMs add
                // up. It must list every non-aggregated column of the innermost select. The fixed
                // part covers header, account, product and unit columns, sParColumn adds the
                // mapped columns, and sDataColumnsGroupBy covers those from sDataColumns.
                strBuilder.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,tCore_Header_{0}.iGSTFlag,", iYearId);
                strBuilder.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                strBuilder.AppendFormat("bookac.sName,bookac.sCode,vAcct.sCode,bookac.TypeofTaxpayers,vAcct.sName,vmCore_State.TIN,theader.PlaceofSupply,");
                if (iShipAddIsASeperateMaster > 0 && !String.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    strBuilder.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    strBuilder.AppendFormat("bookac.GSTIN,");
                }
                if (_Prefrences.bReportUOM)
                {
                    strBuilder.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    strBuilder.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                strBuilder.AppendFormat("vmCore_State.TIN,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross", iYearId);

                // A comma is put in front of sParColumn when it does not already start with one,
                // so the list continues after the fixed columns.
                strBuilder.Append(sParColumn.Trim().StartsWith(",")? sParColumn: "," + sParColumn);
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    // sDataColumnsGroupBy gets the same leading-comma handling. It is also used as
                    // a format string, so any braces in it must be doubled.
                    strBuilder.AppendFormat(_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy: "," + _InvoiceReturns.sDataColumnsGroupBy);
                }
                // This closes the three wrapping layers in order, innermost as a, then b, then c.
                strBuilder.AppendFormat(")a )b )c");

                #endregion

                string sQry = strBuilder.ToString();
                string strQueryCall = string.Empty;

                strQueryCall = string.Empty;
                // The final wrapper numbers rows by InvNo in ascending order as SNo. Lines of the
                // same invoice tie on InvNo and have no fixed order among themselves.
                strQueryCall = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                strQueryCall += sQry;
                strQueryCall += " )t";

                // HttpRuntime.AppDomainAppId is set only inside an ASP.NET application. Web
                // requests therefore use GetData or GetB2CData, and other hosts use GetBulkData.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    DataSet dsTrans = null;

                    // When the preferred record count is above 10000, the query goes to
                    // GetB2CData, which also receives the date predicate and the year id, with 0
                    // as its third argument.
                    if (_Prefrences.iRecordCount > 10000)
                    {
                        dsTrans = _BLReg.GetB2CData(strQueryCall, ref sQuery, 0, _InvoiceReturns.sStartEndDate, iYearId);
                    }
                    else
                    {
                        dsTrans = _BLReg.GetData(strQueryCall, ref sQuery, iCompId);
                    }

                    // A dataset with tables but no rows leaves the list empty and sets no error.
                    // Only a null dataset or one without tables is logged and copied into
                    // strError.
                    if (dsTrans != null && dsTrans.Tables.Count > 0)
                    {
                        DataTable dtbsTrans = dsTrans.Tables[0];
                        if (dtbsTrans != null && dtbsTrans.Rows.Count > 0)
                        {
                            // ConvertToList maps the result table into B2BB2CEXPInvoices objects,
                            // and that list replaces the empty one.
                            lInvoices = _BLGen.ConvertToList<B2BB2CEXPInvoices>(dtbsTrans);
                        }
                    }
                    else
                    {
                        FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1B2CPOSInvoices - Query Error : " + sQuery);
                        strError = sQuery;
                    }
                }
                else
                {
                    // Outside ASP.NET the record-count preference is ignored and GetBulkData runs
                    // the query.
                    DataSet dsTrans = _BLReg.GetBulkData(strQueryCall, ref sQuery, iCompId);

                    if (dsTrans != null && dsTrans.Tables.Count > 0)
                    {
                        DataTable dtbsTrans = dsTrans.Tables[0];
                        if (dtbsTrans != null && dtbsTrans.Rows.Count > 0)
                        {
                            lInvoices = _BLGen.ConvertToList<B2BB2CEXPInvoices>(dtbsTrans);
                        }
                    }
                    else
                    {
                        FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1B2CPOSInvoices - Query Error : " + sQuery);
                        strError = sQuery;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including format errors from the caller's SQL fragments, is
                // logged and its message is returned in strError. lInvoices is still empty,
                // because it is filled only after a successful query.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1B2CPOSInvoices : " + ex.Message);
                strError = ex.Message;
            }

            return lInvoices;
        }
    }
}
