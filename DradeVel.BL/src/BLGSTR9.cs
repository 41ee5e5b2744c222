/*
 * Builds the GSTR-9 figures of an accounting year from the company's vouchers and returns them as
 * DataTables. GetSEDates turns a year such as "A-B" into a "start and end" string of integer
 * dates, which callers pass to the other methods as sSEDates. Most query methods build an EXEC
 * statement for a stored procedure, using the year id from GetiYearID and the VoucherMapping's
 * type, section and count values. They run it through objBLReg.GetData and share one result rule:
 * the first table, an empty table when no table comes back, or null with strError set when the
 * query fails. GetSelfInvoices instead builds its own SELECT over the year's tables for the RCM
 * voucher type.
 */
using System;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data;

namespace DradeVel.BL
{
    public partial class BLGSTR9
    {
        /// <summary>
        /// This method is used to fill the From and To dates in database format for the given 
        /// Accounting Year
        /// </summary>
        public string GetSEDates(string sYear)
        {
            // Stays empty if splitting or converting fails, so callers get an empty string rather
            // than an exception.
            string sSEDates = string.Empty;
            try
            {
                // Expects the two years joined by a hyphen. With no hyphen, arrYears[1] throws,
                // and the catch below returns the empty string.
                string[] arrYears = sYear.Split(new string[] { "-" }, StringSplitOptions.None);

                string sFromYear = arrYears[0];
                
                string sToYear = arrYears[1];

                // The range runs from the first of April of the first year to the thirty-first of
                // March of the second year. Both are written in the dd-MM-yyyy form that
                // StringToDate is given here.
                string sFYear = "01-04-" + sFromYear;

                Date sFdate = objBLDt.StringToDate(sFYear);

                // The integer date is the form the stored procedures compare against. It is
                // combined below as "<start> and <end>", which callers can drop between a column
                // and the closing bound of a range.
                int iSDate = objBLDt.DateToInt(sFdate);

                string sTYear = "31-03-" + sToYear;

                Date sTofdate = objBLDt.StringToDate(sTYear);

                int iEDate = objBLDt.DateToInt(sTofdate);

                sSEDates = iSDate + " and " + iEDate;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetSEDates : " + ex.Message);
            }

            return sSEDates;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal; for
        /// example O'Neil becomes O''Neil. A null value is returned unchanged, and concatenating
        /// null in C# adds nothing, so the literal becomes ''.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            return sValue == null ? sValue : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Sales or purchase rows of one voucher mapping for the year, as pGST_SalesPurchaseData
        /// returns them.
        /// </summary>
        public DataTable GetSalesPurchases(int iCompId, int iSubLedger, int iReportType, string sSEDates, int iTag, int iMEMasterId, VoucherMapping objVMapping, int iCompoundingTaxpayer, int iReportTransCurrency, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();

            try
            {
                // The year id chooses which year's tables the procedure reads.
                int iYearId = GetiYearID.iYearID;

                // Numbers are concatenated as they are, and text values go between quotes after
                // EscapeSqlLiteral. Convert.ToInt32 turns bBTypeselection into 1 or 0, the form
                // the procedure takes.
                string strQuery = "EXEC [pGST_SalesPurchaseData] @iCompoundTaxPayer = " + iCompoundingTaxpayer + ",@iReportType = " + iReportType + ", @iYearId = " + iYearId +
                    ", @iVType = " + objVMapping.iVType + ", @iVoucherType = " + objVMapping.iVoucherType + ", @sBusinessType = '" + EscapeSqlLiteral(objVMapping.sSectionName) + "', @iBusinessTypeFrom = " + Convert.ToInt32(objVMapping.bBTypeselection) +
                    ", @iVMCount = " + objVMapping.iVMCount + ", @iTag = " + iTag + ", @iTagMasterId = " + iMEMasterId + ", @sDate ='" + EscapeSqlLiteral(sSEDates) + "', @iSubLedger = " + iSubLedger + ", @iReportTransCurrency = " + iReportTransCurrency;
                DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                // A DataSet with no tables is not a failure: dtbl stays the empty table created
                // above. This lets callers tell "no rows" (empty) from "query failed" (null).
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtbl = ds.Tables[0];
                    }
                }
                else
                {
                    // GetData has written its error into strQry, and that text is passed back in
                    // strError.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetSalesPurchases - Query Error : " + strQry);
                    strError = strQry;
                    return null;
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetSalesPurchases : " + ex.Message);
                strError = strQry;
                return null;
            }
        }

        /// <summary>
        /// Credit and debit note (return) rows of one voucher mapping, as pGST_GetCrDrReturnsData
        /// returns them. It also passes flags that say which body sections the voucher type has.
        /// </summary>
        public DataTable GetReturns(int iCompId, int iSubLedger, int iReportType, string sSEDates, int iTag, int iMEMasterId, VoucherMapping objVMapping, int iCompoundingTaxpayer, int iEnableCrDrBodyFldsQuery, int iReportTransCurrency, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();

            try
            {
                int iYearId = GetiYearID.iYearID;
                // Both flags stay 0 unless the voucher type passes the checks below.
                int iCrDrItem = 0;
                int iCrDrOtherCharges = 0;
                
                // Only voucher types 5 and 6 are checked for "Item" and "OtherCharges" fields. For
                // every other type the procedure gets 0 for both.
                if (objVMapping.iVType == 5 || objVMapping.iVType == 6)
                {
                    // strQry is also handed to this check, so any text it writes there can show up
                    // in strError when a later step fails.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, objVMapping.iVoucherType, "Item", 0, ref strQry))
                        iCrDrItem = 1;

                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, objVMapping.iVoucherType, "OtherCharges", 0, ref strQry))
                        iCrDrOtherCharges = 1;
                }


                // Takes the same parameters as GetSalesPurchases, plus iEnableCrDrBodyFldsQuery
                // and the two flags found above.
                string strQuery = "EXEC [pGST_GetCrDrReturnsData] @iCompoundTaxPayer = " + iCompoundingTaxpayer + ",@iReportType = " + iReportType + ", @iYearId = " + iYearId +
                    ", @iVType = " + objVMapping.iVType + ", @iVoucherType = " + objVMapping.iVoucherType + ", @sBusinessType = '" + EscapeSqlLiteral(objVMapping.sSectionName) + "', @iBusinessTypeFrom = " + Convert.ToInt32(objVMapping.bBTypeselection) +
                    ", @iVMCount = " + objVMapping.iVMCount + ", @iTag = " + iTag + ", @iTagMasterId = " + iMEMasterId + ", @sDate ='" + EscapeSqlLiteral(sSEDates) + "', @iEnableCrDrBodyFldsQuery =" + iEnableCrDrBodyFldsQuery
                    + ", @iCrDrOtherCharges =" + iCrDrOtherCharges + ", @iCrDrItem =" + iCrDrItem + ", @iSubLedger = " + iSubLedger + ", @iReportTransCurrency = " + iReportTransCurrency;

                DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                // Same result rule as GetSalesPurchases: null DataSet means failure and null, and
                // no tables means an empty table.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtbl = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetReturns - Query Error : " + strQry);
                    strError = strQry;
                    return null;
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetReturns : " + ex.Message);
                strError = strQry;
                return null;
            }
        }

        /// <summary>
        /// Receipt and payment rows of one voucher mapping, as pGST_GetReceiptsPaymentsData returns
        /// them.
        /// </summary>
        public DataTable GetRctPmts(int iCompId, int iSubLedger, int iReportType, string sSEDates, int iTag, int iMEMasterId, VoucherMapping objVMapping, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();
            try
            {
                // The "Reverse Charge (UR Dealer)" section gets an empty table at once and no
                // query is run. The match is exact and case-sensitive.
                if (objVMapping.sSectionName == "Reverse Charge (UR Dealer)")
                {
                    return dtbl;
                }

                int iYearId = GetiYearID.iYearID;

                // Unlike the sales and returns queries, this one passes no compounding-taxpayer or
                // currency parameter.
                string strQuery = "EXEC [pGST_GetReceiptsPaymentsData] @iReportType = " + iReportType + ", @iYearId = " + iYearId +
                    ", @iVType = " + objVMapping.iVType + ", @iVoucherType = " + objVMapping.iVoucherType + ", @sBusinessType = '" + EscapeSqlLiteral(objVMapping.sSectionName) + "', @iBusinessTypeFrom = " + Convert.ToInt32(objVMapping.bBTypeselection) +
                    ", @iVMCount = " + objVMapping.iVMCount + ", @iTag = " + iTag + ", @iTagMasterId = " + iMEMasterId + ", @sDate ='" + EscapeSqlLiteral(sSEDates) + "', @iSubLedger = " + iSubLedger;
                DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                // A failed query returns null with strError set. A result without tables leaves
                // the empty table.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtbl = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetRctPmts - Query Error : " + strQry);
                    strError = strQry;
                    return null;
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetRctPmts : " + ex.Message);
                strError = strQry;
                return null;
            }
        }

        /// <summary>
        /// HSN-wise rows of sales, purchases and returns for one voucher mapping, as
        /// pGST_HSNSalesPurchaseReturnsData returns them.
        /// </summary>
        public DataTable GetHSNData(int iCompId, int iReportType, string sSEDates, int iTag, int iMEMasterId, VoucherMapping objVMapping, bool bReportUOM, int iReportTransCurrency, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();

            try
            {
                int iYearId = GetiYearID.iYearID;

                // bReportUOM is passed as 1 or 0 so the procedure can choose its unit reporting.
                // No sub-ledger parameter is passed.
                string strQuery = "EXEC [pGST_HSNSalesPurchaseReturnsData] @iReportType = " + iReportType + ", @iYearId = " + iYearId +
                    ", @iVType = " + objVMapping.iVType + ", @iVoucherType = " + objVMapping.iVoucherType + ", @sBusinessType = '" + EscapeSqlLiteral(objVMapping.sSectionName) + "', @iBusinessTypeFrom = " + Convert.ToInt32(objVMapping.bBTypeselection) +
                    ", @iVMCount = " + objVMapping.iVMCount + ", @iTag = " + iTag + ", @iTagMasterId = " + iMEMasterId + ", @sDate ='" + EscapeSqlLiteral(sSEDates) + "', @bReportUOM =" + Convert.ToInt32(bReportUOM) + ", @iReportTransCurrency = " + iReportTransCurrency;
                DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                // Same result rule: null on failure, an empty table when no table comes back.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtbl = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetHSNData - Query Error : " + strQry);
                    strError = strQry;
                    return null;
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetHSNData : " + ex.Message);
                strError = strQry;
                return null;
            }
        }

        /// <summary>
        /// Purchase payment adjustment rows for one voucher mapping, as
        /// pGST_GetPurchasePaymentAdjData returns them. It gets the integer start and end dates as
        /// well as the sSEDates string.
        /// </summary>
        public DataTable GetPurchasePayments(int iCompId, int iSubLedger, int iReportType, string sSEDates, int iTag, int iMEMasterId, VoucherMapping objVMapping, int iSDate, int iEDate, string sAccountingYear, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();

            try
            {
                int iYearId = GetiYearID.iYearID;

                // iSDate and iEDate go in unquoted as numbers, and sAccountingYear goes in as an
                // escaped quoted literal.
                string strQuery = "EXEC [pGST_GetPurchasePaymentAdjData] @iReportType = " + iReportType + ", @iYearId = " + iYearId +
                    ", @iVType = " + objVMapping.iVType + ", @iVoucherType = " + objVMapping.iVoucherType + ", @sBusinessType = '" + EscapeSqlLiteral(objVMapping.sSectionName) + "', @iBusinessTypeFrom = " + Convert.ToInt32(objVMapping.bBTypeselection) +
                    ", @iVMCount = " + objVMapping.iVMCount + ", @iTag = " + iTag + ", @iTagMasterId = " + iMEMasterId + ", @sDate ='" + EscapeSqlLiteral(sSEDates) + "', @sSDate =" + iSDate + ", @sEDate =" + iEDate +
                    ", @sAccountingYear ='" + EscapeSqlLiteral(sAccountingYear) + "', @iSubLedger = " + iSubLedger;
                DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                // Same result rule as the other procedure calls.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtbl = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetPurchasePayments - Query Error : " + strQry);
                    strError = strQry;
                    return null;
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetPurchasePayments : " + ex.Message);
                strError = strQry;
                return null;
            }
        }

        /// <summary>
        /// The return (credit and debit) side of GetPurchasePayments. It takes the same parameters
        /// but calls pGST_GetPurPmtAdjCrDrReturnsData.
        /// </summary>
        public DataTable GetPurchasePaymentsReturns(int iCompId, int iSubLedger, int iReportType, string sSEDates, int iTag, int iMEMasterId, VoucherMapping objVMapping, int iSDate, int iEDate, string sAccountingYear, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();

            try
            {
                int iYearId = GetiYearID.iYearID;

                // Built exactly as in GetPurchasePayments; only the procedure name differs.
                string strQuery = "EXEC [pGST_GetPurPmtAdjCrDrReturnsData] @iReportType = " + iReportType + ", @iYearId = " + iYearId +
                    ", @iVType = " + objVMapping.iVType + ", @iVoucherType = " + objVMapping.iVoucherType + ", @sBusinessType = '" + EscapeSqlLiteral(objVMapping.sSectionName) + "', @iBusinessTypeFrom = " + Convert.ToInt32(objVMapping.bBTypeselection) +
                    ", @iVMCount = " + objVMapping.iVMCount + ", @iTag = " + iTag + ", @iTagMasterId = " + iMEMasterId + ", @sDate ='" + EscapeSqlLiteral(sSEDates) + "', @sSDate =" + iSDate + ", @sEDate =" + iEDate +
                    ", @sAccountingYear ='" + EscapeSqlLiteral(sAccountingYear) + "', @iSubLedger = " + iSubLedger;

                DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                // Same result rule: null with strError on failure, an empty table when no table
                // comes back.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtbl = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetPurchasePaymentsReturns - Query Error : " + strQry);
                    strError = strQry;
                    return null;
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetPurchasePaymentsReturns : " + ex.Message);
                strError = strQry;
                return null;
            }
        }

        /// <summary>
        /// Line-level self-invoice rows of the RCM voucher type, built as one SELECT over the
        /// year's tables. sSEDate is inserted as the whole WHERE condition, so it must be a
        /// complete boolean SQL expression.
        /// </summary>
        public DataTable GetSelfInvoices(int iCompId, string sSEDate, bool bReportUOM, ref string strError)
        {
            string strQry = string.Empty;
            DataTable dtbl = new DataTable();

            try
            {
                // The query text is built in pieces, because its columns depend on the HSN setting
                // and on bReportUOM.
                System.Text.StringBuilder strQry1 = new System.Text.StringBuilder();

                int iYearId = GetiYearID.iYearID;

                // If no voucher type has the abbreviation "RCM", no query is run. The method then
                // logs this and returns an empty table, not null.
                int iRCMVT = objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                if (iRCMVT > 0)
                {
                    // The outer SELECT adds PurType, RefAdjVType and RefAdjVName from the voucher
                    // type matched by abbreviation to AdjInvVt. PurType is 1 when that type's high
                    // byte, kept by the mask 0xff00, is one of the listed values. With no match,
                    // cv's columns are NULL and PurType is 0.
                    strQry1.Append("SELECT CASE WHEN ((cv.iVoucherType&0xff00) IN (2560,1280,768,2304,7936,8192)) THEN 1 ELSE 0 END as PurType,cv.iVoucherType RefAdjVType,cv.sName RefAdjVName,VName,VType,InvNo,InvDate,RMonth,AdjInvVt,AdjInvNo,InvValue,");

                    strQry1.Append("HSN, ProdCategory, ProdType, FUnits,ReverseCharge,Rate,ValidRate,CGSTRate,CGSTAmount,SGSTRate,SGSTAmount,IGSTRate,IGSTAmount,TaxableValue,Quantity,Gross,BillNo,BillDate,VNo");
                    strQry1.Append(" FROM (");
                    // The inner SELECT gives one row per voucher body line. Its column names are
                    // the ones the outer SELECT reads, so a rename here must also be made there.
                    // ProductCategory values 0 to 5, or NULL, map to a category name; any other
                    // value maps to ''.
                    strQry1.AppendFormat("SELECT v.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,Abs(data.mAmount2) InvValue,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate),105))), 2) RMonth,CASE WHEN (p.ProductCategory IS NULL OR p.ProductCategory IN (0)) THEN 'Normal' WHEN (p.ProductCategory = 1) THEN 'Capital Goods' WHEN (p.ProductCategory = 2) THEN 'Exempted' WHEN(p.ProductCategory= 3) THEN 'Non-GST' WHEN(p.ProductCategory = 4) THEN 'Reverse Charge' WHEN (p.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory, ", iYearId);

                    // When HSN-based item type is enabled, an HSN beginning with "99" makes the
                    // line a Service. Otherwise iProductType 1 does.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        strQry1.Append(" CASE WHEN (CHARINDEX('99', (ISNULL(p.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        strQry1.Append(" CASE WHEN (p.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }

                    // bReportUOM picks the product's base unit and base quantity. Otherwise the
                    // line's own unit and quantity are used. The GROUP BY below must list the same
                    // columns, or SQL Server rejects the query.
                    if (bReportUOM)
                    {
                        strQry1.Append("ISNULL(p.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(p.iDefaultBaseUnitName) Units,");
                        strQry1.Append("ISNULL(CAST(ABS(a.fQuantityInBase) as decimal(20,2)),0) Quantity,");
                    }
                    else
                    {
                        strQry1.Append("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                        strQry1.Append("ISNULL(CAST(ABS(a.fQuantity) as decimal(20,2)),0) Quantity,");
                    }

                    // Rate is the IGST rate when it is above zero, else CGST rate plus SGST rate.
                    // For example, 9 plus 9 gives 18.00.
                    strQry1.Append("ISNULL(p.HSNSAC, '') HSN,CASE WHEN(p.ProductCategory = 4) THEN 'Yes' ELSE 'No' END as ReverseCharge,CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,3)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,3))), 0) as decimal(20,2)) END as Rate,");

                    // ValidRate is 1 only when the three rates added together equal one of the
                    // listed values.
                    strQry1.Append("CASE WHEN (ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput2,0) as decimal(20,2))), 0)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                    strQry1.Append("CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(TBS.mVal0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(TBS.mVal1,0) as decimal(20,2)) SGSTAmount,CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(TBS.mVal2,0) as decimal(20,2)) IGSTAmount,");
                    // TaxableValue is worked back from the tax: 100 divided by the rate, times the
                    // tax amount. For example, IGST rate 18 and IGST 180 give 1000.00 after
                    // rounding. NULLIF turns a zero rate or a zero tax into NULL, so there is no
                    // divide-by-zero, and ISNULL then gives 0.
                    strQry1.Append("CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(TBS.mInput2) as decimal(20, 2))), 0) * NULLIF((+cast(SUM(TBS.mVal2) as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(TBS.mInput0) as decimal(20, 3)) + cast(SUM(TBS.mInput1) as decimal(20, 3))), 0) * NULLIF((+cast(SUM(TBS.mVal0) as decimal(20, 2)) + cast(SUM(TBS.mVal1) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");

                    strQry1.Append("ISNULL(CAST(ABS(a.mGross) as decimal(20, 2)),0) Gross,");
                    // BillDate is '' when the bill date is zero or missing. Otherwise fGST_GetDate
                    // converts it.
                    strQry1.Append("ISNULL(tbody.BillNo, '') as BillNo,case when (ISNULL(tbody.BillDate,0) <> 0) then dbo.fGST_GetDate(tbody.BillDate) else '' end BillDate,ISNULL(tbody.VNO, '') as VNo,");
                    // VNO holds a voucher abbreviation and a number joined by ':'. For "AB:12",
                    // CHARINDEX finds 3, and SUBSTRING from 0 for 3 characters keeps "AB". The
                    // next line keeps "12" from position 4. A VNO without ':' gives '' here and
                    // the whole VNO there.
                    strQry1.Append("CASE WHEN (ISNULL(tbody.VNO, '') <> '') THEN (SUBSTRING(tbody.VNO,0,CHARINDEX(':',tbody.VNO))) ELSE '' END as AdjInvVt,");
                    strQry1.Append("CASE WHEN (ISNULL(tbody.VNO, '') <> '') THEN (SUBSTRING(tbody.VNO,CHARINDEX(':',tbody.VNO) + 1,LEN(tbody.VNO))) ELSE '' END as AdjInvNo");
                    strQry1.AppendFormat(" FROM tCore_Header_{0}  ", iYearId);
                    strQry1.AppendFormat(" JOIN cCore_Vouchers_{0} v on v.iVoucherType=tCore_Header_{0}.iVoucherType ", iYearId);
                    strQry1.AppendFormat(" JOIN tCore_Data_{0} data on data.iHeaderId=tCore_Header_{0}.iHeaderId ", iYearId);
                    strQry1.AppendFormat(" LEFT JOIN tCore_Indta_{0} a on a.iBodyId= data.iBodyId ", iYearId);
                    strQry1.Append(" LEFT JOIN vmCore_Product p on p.iMasterId=a.iProduct");
                    strQry1.Append(" LEFT JOIN mCore_Units  ON mCore_Units.iMasterId = a.iUnit");
                    // These per-type tables are named after both the RCM voucher type and the
                    // year. They hold the line's BillNo, BillDate and VNO. The LEFT JOIN keeps
                    // lines that have no such row.
                    strQry1.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader  ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iRCMVT, iYearId);
                    strQry1.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody  ON tbody.iBodyId = data.iBodyId", iRCMVT, iYearId);
                    strQry1.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} TBS on TBS.iBodyId=data.iBodyId ", iYearId);
                    // sSEDate is placed here as given. The filters that follow are joined to it
                    // with AND.
                    strQry1.AppendFormat("WHERE {0} ", sSEDate);
                    // Only authorised lines are kept, and only headers with bVersion 0 that are
                    // not suspended.
                    strQry1.AppendFormat(" AND data.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                    // Rows whose iDate lies strictly between these two fixed values are left out.
                    strQry1.AppendFormat(" AND (tCore_Header_{0}.iDate <= 132188684 OR tCore_Header_{0}.iDate >= 132317697) ", iYearId);

                    // Grouping by body id keeps one row per line, which the SUM calls in
                    // TaxableValue work over. Every non-aggregated column of the SELECT must
                    // appear here.
                    strQry1.AppendFormat(" GROUP BY data.iBodyId,v.sName,tCore_Header_{0}.iVoucherType ,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,data.mAmount2,p.HSNSAC,p.ProductCategory,TBS.mInput0,TBS.mInput1,TBS.mInput2,a.fQuantity,a.mGross,p.iProductType,p.iDefaultBaseUnitName,TBS.mVal0,TBS.mVal1,TBS.mVal2, ", iYearId);
                    if (bReportUOM)
                    {
                        strQry1.Append("a.fQuantityInBase,p.iDefaultBaseUnitName,");
                    }
                    else
                    {
                        strQry1.Append("a.fQuantity,mCore_Units.sName,");
                    }
                    strQry1.Append("tbody.BillNo,tbody.BillDate,tbody.VNO");

                    // The alias closes the inner query. The outer join then looks up the adjusted
                    // voucher's type by the abbreviation cut from VNO.
                    strQry1.AppendFormat(")a LEFT JOIN cCore_Vouchers_{0} cv  on cv.sAbbr = a.AdjInvVt", iYearId);

                    string strQuery = strQry1.ToString();

                    DataSet ds = objBLReg.GetData(strQuery, ref strQry, iCompId);
                    // Same result rule as the procedure calls: null with strError when GetData
                    // fails, and the empty table when no table comes back.
                    if (ds != null)
                    {
                        if (ds.Tables.Count > 0)
                        {
                            dtbl = ds.Tables[0];
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetSelfInvoices - Query Error : " + strQry);
                        strError = strQry;
                        return null;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] GetSelfInvoices - Self Invoices not created. ");
                }

                return dtbl;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR9] Get3BSelfInvoices : " + ex.Message);
                // Unlike the other methods, this one sets strError to the exception message.
                strError = ex.Message;
                return null;
            }
        }
    }
}
