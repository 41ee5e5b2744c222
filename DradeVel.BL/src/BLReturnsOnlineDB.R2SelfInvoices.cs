/*
 * Builds and runs SQL Server queries over the year-suffixed core voucher tables. They read
 * reverse-charge self-invoice rows and voucher-type lists. Both self-invoice methods first look up
 * the voucher type whose abbreviation is RCM and stop when none exists. That id is spliced into
 * the names of the per-type header and body extension tables. GetR2SelfInvoicesQuery only returns
 * SQL text for a caller to run. GetR2SelfInvoices and GetVTypesByBaseVType run their SQL through
 * the shared registry helper and turn the first result table into a typed list. Failures are
 * logged and passed back through the ref error string, not thrown.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        #region Local Variables

        /// <summary>
        /// Shared by every part of this partial class. GetData is called on it with the SQL text,
        /// the company id and a ref string that holds the error text when no DataSet is produced.
        /// </summary>
        BL_Registry _BLReg = new BL_Registry();
        /// <summary>
        /// Supplies the voucher-type lookup by abbreviation, the HSN setting check and the
        /// DataTable-to-list conversion used after each query.
        /// </summary>
        BL_General _BLGen = new BL_General();
        BLPreferences _BLPref = new BLPreferences();
        #endregion

        #region GSTR2 - Online

        /// <summary>
        /// To get body id's query for Reverse Charge(RCM) self Invoices
        /// </summary>
        public string GetR2SelfInvoicesQuery(int iCompId, int iYearId, bool bCDNUR, string sSEDate, string sFilterQuery, ref string strError)
        {
            try
            {
                #region Variables

                string sSIQuery = string.Empty;
                string dbTableName = string.Empty;
                StringBuilder builder = new StringBuilder();

                #endregion
                #region Get RCM Voucher type
                // A result of zero or less means the company has no RCM voucher type. Both the
                // WHERE filter and the extension-table joins below depend on this id.
                int iRCMType = _BLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                #endregion
                if (iRCMType > 0)
                {
                    #region Formation GSTR2 Self Invoices(Reverse Charge-RCM)Query

                    // Selects only body VNo values. Each distinct VNo comes back once, or once per
                    // self-invoice voucher when bCDNUR adds the voucher name, number and date.
                    builder.AppendFormat("select tbody.VNo ");
                    if (bCDNUR)
                    {
                        builder.AppendFormat(", v.sName selfInvName, tCore_Header_{0}.sVoucherNo selfInvNO,", iYearId);
                        // Style 103 renders the date as dd/mm/yyyy.
                        builder.AppendFormat(" (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 103)) selfInvDate ", iYearId);

                    }
                    builder.AppendFormat(" FROM tCore_Header_{0}  ", iYearId);
                    builder.AppendFormat(" JOIN tCore_data_{0} on tCore_data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId ", iYearId);
                    builder.AppendFormat(" LEFT JOIN tCore_Indta_{0} a on a.iBodyId= tCore_data_{0}.iBodyId ", iYearId);
                    builder.AppendFormat(" LEFT JOIN vmCore_Product on vmCore_Product.iMasterId=a.iProduct ");
                    builder.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} v on v.iVoucherType=tCore_Header_{0}.iVoucherType ", iYearId);
                    builder.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} TBS on TBS.iBodyId=tCore_data_{0}.iBodyId ", iYearId);
                    // The extension tables are named by both the RCM voucher type and the year.
                    // For example, type 2050 in year 3 gives tCore_HeaderData2050_3 and
                    // tCore_Data2050_3.
                    builder.AppendFormat(" LEFT JOIN tCore_HeaderData{1}_{0} theader ON theader.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId, iRCMType);
                    builder.AppendFormat(" LEFT JOIN tCore_Data{1}_{0} tbody ON tbody.iBodyId = tCore_data_{0}.iBodyId ", iYearId, iRCMType);
                    // sSEDate is a complete SQL condition placed straight after WHERE, so it must
                    // not be empty. The voucher-type filter is then ANDed to it.
                    builder.AppendFormat("WHERE {0} and tCore_Header_{1}.iVoucherType IN (" + iRCMType.ToString() + ") ", sSEDate, iYearId);
                    builder.AppendFormat(" AND tCore_Header_{0}.bSuspended = 0", iYearId);
                    if (!string.IsNullOrWhiteSpace(sFilterQuery))
                    {
                        // sFilterQuery is appended as it is after the suspended check, so it has
                        // to begin with its own connector such as AND. It is passed to
                        // AppendFormat as the format string, so any braces in it are read as
                        // placeholders.
                        builder.AppendFormat(" " + sFilterQuery);
                    }
                    builder.AppendFormat(" GROUP BY tbody.VNo ");
                    if (bCDNUR)
                    {
                        // These columns must match the extra SELECT columns added for bCDNUR, or
                        // SQL Server rejects the non-grouped columns.
                        builder.AppendFormat(" ,v.sName,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYearId);
                    }
                    sSIQuery = builder.ToString();
                    #endregion Formation GSTR2 Self Invoices(Reverse Charge-RCM)Query
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2SelfInvoicesQuery -Self Invoices not created.");
                    // An empty string means no query could be built, and strError is left
                    // untouched in this branch.
                    return "";
                }
                return sSIQuery;
            }
            catch (Exception exp)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2SelfInvoicesQuery : " + exp.Message);
                // On an exception the message is both logged and passed back, and the empty return
                // matches the no-RCM case.
                strError = exp.Message;
                return "";
            }
        }

        /// <summary>
        /// To GET GSTR2 Self Invoices(Reverse Charge-RCM)
        /// </summary>
        public System.Collections.Generic.List<SelfInvoices> GetR2SelfInvoices(int iCompId,bool bSubLedger,string sSEDate,string sFilterQuery, ref string strError)
        {
            // Starts empty and is replaced only when rows come back. Callers therefore get an
            // empty list, never null, when there is no RCM type, no rows or an error.
            System.Collections.Generic.List<SelfInvoices> lstData = new System.Collections.Generic.List<SelfInvoices>();
            try
            {
                #region Variables

                string sQuery = string.Empty;
                string dbTableName = string.Empty;
                bool bServiceExpense = false;
                StringBuilder builder = new StringBuilder();

                #endregion
                #region Get RCM Voucher type
                int iRCMType = _BLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                #endregion
                if (iRCMType > 0)
                {
                    #region Formation GSTR2 Self Invoices(Reverse Charge-RCM)Query
                    // The year comes from the company's current year, not from a parameter, and
                    // every table name below carries it.
                    int year = FConvert.GetYearId(iCompId);
                    // Each body row becomes one line, and InvValue is the absolute mAmount2. The
                    // product category number maps to a label: NULL or 0 gives Normal and unknown
                    // numbers give an empty string. Style 105 renders dd-mm-yyyy.
                    builder.AppendFormat("select v.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,Abs(tCore_data_{0}.mAmount2) InvValue,CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory= 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory, ", year);
                    // With the HSN setting on, an HSN/SAC code starting with 99 (CHARINDEX
                    // returning 1) marks a service; otherwise product type 1 does. bServiceExpense
                    // records which column was used so the GROUP BY can list it.
                    if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        bServiceExpense = true;
                        builder.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        builder.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    builder.Append("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units, ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits, ");
                    // Rate is the IGST rate when positive, else CGST plus SGST summed at three
                    // decimals. For example, 9 + 9 gives 18.00.
                    builder.AppendFormat("CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,3)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,3))), 0) as decimal(20,2)) END as Rate,");
                    // ValidRate is 1 only when the sum of the three rates is exactly one of the
                    // listed values. For example, 9 + 9 + 0 = 18.00 passes and 17.50 does not.
                    builder.AppendFormat("CASE WHEN (ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput2,0) as decimal(20,2))), 0)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                    builder.AppendFormat("CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(TBS.mVal0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(TBS.mVal1,0) as decimal(20,2)) SGSTAmount,CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(TBS.mVal2,0) as decimal(20,2)) IGSTAmount,");
                    // TaxableValue works back from the tax as 100 divided by the rate times the
                    // tax. For example, IGST 18 with tax 180 gives 100 / 18 * 180 = 1000.00.
                    // NULLIF turns a zero rate or zero tax into NULL, so the result is NULL and
                    // ISNULL returns 0.
                    builder.AppendFormat("CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(TBS.mInput2) as decimal(20, 2))), 0) * NULLIF((+cast(SUM(TBS.mVal2) as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(TBS.mInput0) as decimal(20, 3)) + cast(SUM(TBS.mInput1) as decimal(20, 3))), 0) * NULLIF((+cast(SUM(TBS.mVal0) as decimal(20, 2)) + cast(SUM(TBS.mVal1) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                    builder.Append("ISNULL(CAST(ABS(a.fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(CAST(ABS(a.mGross) as decimal(20, 2)),0) Gross,");
                    // Every row gets the same fixed business-type label, and VNo is left empty.
                    builder.Append("ISNULL(bookac.sName,'') CustomerVendor,tbody.BillNo BillNo,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tbody.BillDate), 103)) BillDate, '' VNo, 'Reverse Charge (UR Dealer)' BusinessType, ");
                    // Action and Filing both take bits 4 to 7 of iGSTFlag by masking with 0xF0 and
                    // dividing by 16. For example, 0x65 gives 0x60 / 16 = 6.
                    builder.AppendFormat("isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) as Action,isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) Filing",year);
                    builder.AppendFormat(" FROM tCore_Header_{0} ",year);
                    builder.AppendFormat(" JOIN tCore_Data_{0} on tCore_Data_{0}.iHeaderId=tCore_Header_{0}.iHeaderId", year);
                    builder.AppendFormat(" LEFT JOIN tCore_Indta_{0} a on a.iBodyId= tCore_Data_{0}.iBodyId",year);
                    builder.AppendFormat(" LEFT JOIN vmCore_Product on vmCore_Product.iMasterId=a.iProduct");
                    builder.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} v on v.iVoucherType=tCore_Header_{0}.iVoucherType",year);
                    builder.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} TBS on TBS.iBodyId=tCore_Data_{0}.iBodyId",year);
                    builder.AppendFormat(" LEFT JOIN tCore_HeaderData{1}_{0} theader ON theader.iHeaderId = tCore_Header_{0}.iHeaderId", year, iRCMType);
                    builder.AppendFormat(" LEFT JOIN tCore_Data{1}_{0} tbody ON tbody.iBodyId = tCore_Data_{0}.iBodyId", year, iRCMType);
                    // The book account name comes either from the sub-ledger named by the body's
                    // iTag50 column or from the header's VendorAC account. Both are aliased
                    // bookac, so the SELECT and GROUP BY stay the same.
                    if (bSubLedger)
                    {
                        builder.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", year);
                        builder.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1}", year, 50);
                    }
                    else
                    {
                        builder.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = theader.VendorAC", year);
                    }
                    builder.AppendFormat(" WHERE {0} and tCore_Header_{1}.iVoucherType IN (" + iRCMType.ToString() + ") ", sSEDate, year);
                    builder.AppendFormat(" AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0",year);
                    // Rows whose product or book account has a non-zero iTreeId are left out. A
                    // missing product or account counts as 0 and stays in.
                    builder.AppendFormat(" AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                    // Drops headers whose iDate lies strictly between the two fixed values. Dates
                    // equal to either bound stay.
                    builder.AppendFormat(" AND (tCore_Header_{0}.iDate <= 132188684 OR tCore_Header_{0}.iDate >= 132317697) ",year);
                    if (!string.IsNullOrWhiteSpace(sFilterQuery))
                    {
                        builder.AppendFormat(" " + sFilterQuery);
                    }
                    // Every non-aggregated SELECT column must appear here. The last column depends
                    // on which ProdType form was chosen above.
                    builder.AppendFormat(" GROUP BY tbody.iBodyId,tCore_Header_{0}.iGSTFlag,v.sName,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.iDate,tbody.BillNo,tbody.BillDate, tCore_Header_{0}.sVoucherNo,tCore_data_{0}.mAmount2,vmCore_Product.ProductCategory,TBS.mInput0,TBS.mInput1,TBS.mInput2,TBS.mVal0,TBS.mVal1,TBS.mVal2,a.fQuantity,a.mGross,vmCore_Product.iDefaultBaseUnitName,bookac.sName ", year);
                    if (bServiceExpense)
                    {
                        builder.AppendFormat(",vmCore_Product.HSNSAC");
                    }
                    else
                    {
                        builder.AppendFormat(",vmCore_Product.iProductType");
                    }
                    sQuery = builder.ToString();
                    #endregion Formation GSTR2 Self Invoices(Reverse Charge-RCM)Query
                    
                    // On failure no tables come back, and dbTableName carries the error text that
                    // is logged and returned.
                    DataSet dsData = _BLReg.GetData(sQuery, ref dbTableName, iCompId);
                    if (dsData != null && dsData.Tables.Count > 0)
                    {
                        DataTable dt = dsData.Tables[0];
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // The column aliases in the SELECT are the column names the conversion
                            // receives.
                            lstData = _BLGen.ConvertToList<SelfInvoices>(dt);
                        }
                    }
                    else
                    {
                        FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2SelfInvoices - Query Error : " + dbTableName);
                        strError = dbTableName;
                    }
                }
                else
                {
                    // No error text is set when the RCM type is missing, so the caller sees an
                    // empty list with strError unchanged.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2SelfInvoices : Self Invoices not created.");
                }
            }
            catch (Exception exp)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2SelfInvoices : " + exp.Message);
                strError = exp.Message;
            }
            return lstData;
        }

        /// <summary>
        /// To GET voucher types belonging to the given base voucher types
        /// </summary>
        public System.Collections.Generic.List< IdNamePair> GetVTypesByBaseVType(int iCompId, string sBaseVTypes, ref string strError)
        {
            string dbTableName = string.Empty;
            // Stays null when the input is rejected, on errors and when no rows match. Callers
            // must therefore check for null rather than an empty list.
            System.Collections.Generic.List<IdNamePair> lstData = null;
            try
            {
                // sBaseVTypes is placed as it is inside an IN list, so it is limited to digits,
                // hex letters, x, commas and whitespace. For example, "0x0A00, 0x0B00" passes
                // while text with quotes fails. A null value is not checked here.
                if (sBaseVTypes != null && !Regex.IsMatch(sBaseVTypes, @"^[0-9A-Fa-fxX,\s]*$"))
                {
                    strError = "Invalid base voucher types.";
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetVTypesByBaseVType : " + strError);
                    return lstData;
                }
                int year = FConvert.GetYearId(iCompId);
                // Masking with 0xff00 keeps the upper byte of each voucher type, so type 0x0A05
                // matches a base of 0x0A00. Results follow iVoucherOrder.
                string sQuery = "select iVoucherType as ID,sName as Name from cCore_Vouchers_" + year.ToString() + " where (iVoucherType&0xff00) in (" + sBaseVTypes + ") order by iVoucherOrder";
                DataSet dsData = _BLReg.GetData(sQuery, ref dbTableName, iCompId);
                if (dsData != null && dsData.Tables.Count > 0)
                {
                    DataTable dt = dsData.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        lstData = _BLGen.ConvertToList<IdNamePair>(dt);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetVTypesByBaseVType - Query Error : " + dbTableName);
                    strError = dbTableName;
                }
            }
            catch (Exception exp)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetVTypesByBaseVType : " + exp.Message);
                strError = exp.Message;
            }
            return lstData;
        }
        #endregion


    }
}
