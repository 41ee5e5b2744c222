/*
 * Reads GST self-invoice rows and a party's place of supply from the year-specific voucher tables,
 * and writes or opens GSTR4 upload logs. GetSelfInvoices builds one inner query with one row per
 * body line. It groups that query and then joins it back to the voucher list so that each
 * referenced voucher can be classified. GetAdjustedInvoicePOS builds its joins from the shipping
 * settings so that the state comes from the right place, and it returns at most one entry. Both
 * methods pass the SQL to objBLReg.GetData, report failure through strError, and return null when
 * they catch an exception. GSTR4UploadLogOpen writes through GSTR4UploadLog first and only then,
 * if asked, opens the same file with GSTR4LogOpen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        //Self Invoice
        public DataTable GetSelfInvoices(int iCompId, string sSEDate, bool bReportUOM, ref string strError)
        {
            // Receives the error text from GetData when the query fails.
            string strFailure = string.Empty;
            // Starts as an empty table, so a company without the RCM voucher type gets an empty
            // table back, not null.
            DataTable dtInvoices = new DataTable();
            try
            {
                bool bProdService = false;
                StringBuilder strBuilder = new StringBuilder();
                // The self-invoice voucher type is looked up by the abbreviation "RCM". Its id
                // names the header and body extension tables joined below, so a result of 0 or
                // less skips the query completely.
                int iVoucherType = objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                if (iVoucherType > 0)
                {
                    // The outer SELECT reads the derived table a and adds PurType. PurType is 1
                    // when the high byte of the referenced voucher's type (iVoucherType & 0xff00)
                    // is in the listed set. When no voucher matches AdjInvVt, cv is NULL, the IN
                    // test is not true, and PurType falls to 0.
                    strBuilder.AppendFormat("SELECT CASE WHEN ((cv.iVoucherType&0xff00) IN (2560,1280,768,2304,7936,8192)) THEN 1 ELSE 0 END as PurType,cv.iVoucherType RefAdjVType,cv.sName RefAdjVName,VName,VType,InvNo,InvDate,RMonth,AdjInvVt,AdjInvNo,InvValue,", string.Empty);
                    // These strings have no placeholders, so AppendFormat with string.Empty
                    // appends them as they stand. Any literal brace added to them would have to be
                    // doubled.
                    strBuilder.AppendFormat("ProdCategory, ProdType, FUnits,ReverseCharge,Rate,ValidRate,CGSTRate,CGSTAmount,SGSTRate,SGSTAmount,IGSTRate,IGSTAmount,TaxableValue,Quantity,Gross,BillNo,BillDate,VNo", string.Empty);
                    strBuilder.AppendFormat(" FROM (", string.Empty);
                    // InvDate is the integer date converted by fGST_IntToDate and formatted in
                    // style 105 (dd-mm-yyyy). RMonth is the month padded to two digits, so month 3
                    // gives '03'. Product category NULL or 0 maps to Normal, 1 to 5 map to named
                    // categories, and any other value gives an empty string.
                    strBuilder.AppendFormat("SELECT v.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,Abs(data.mAmount2) InvValue,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate),105))), 2) RMonth,CASE WHEN (p.ProductCategory IS NULL OR p.ProductCategory IN (0)) THEN 'Normal' WHEN (p.ProductCategory = 1) THEN 'Capital Goods' WHEN (p.ProductCategory = 2) THEN 'Exempted' WHEN(p.ProductCategory= 3) THEN 'Non-GST' WHEN(p.ProductCategory = 4) THEN 'Reverse Charge' WHEN (p.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory, ", iYearId);

                    // With HSN codes enabled, a product is a Service when its HSNSAC code starts
                    // with 99, that is, when CHARINDEX returns 1. For example, '998314' gives
                    // Service and '8471' gives Goods. bProdService records which column was used
                    // so that the GROUP BY lists the same one.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        bProdService = true;
                        strBuilder.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(p.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", string.Empty);
                    }
                    else
                    {
                        strBuilder.AppendFormat(" CASE WHEN (p.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", string.Empty);
                    }

                    // bReportUOM picks the base unit and the quantity in base units; otherwise the
                    // line's own unit and quantity are used. The GROUP BY further down has a
                    // matching branch, and the two must change together.
                    if (bReportUOM)
                    {
                        strBuilder.AppendFormat("ISNULL(p.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(p.iDefaultBaseUnitName) Units,", string.Empty);
                        strBuilder.AppendFormat("ISNULL(CAST(ABS(a.fQuantityInBase) as decimal(20,2)),0) Quantity,", string.Empty);
                    }
                    else
                    {
                        strBuilder.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,", string.Empty);
                        strBuilder.AppendFormat("ISNULL(CAST(ABS(a.fQuantity) as decimal(20,2)),0) Quantity,", string.Empty);
                    }

                    // The extra iYearId argument is ignored, because this string and the ones
                    // after it contain no placeholder.
                    strBuilder.AppendFormat("CASE WHEN(p.ProductCategory = 4) THEN 'Yes' ELSE 'No' END as ReverseCharge,", iYearId);
                    // Rate is the IGST rate when it is positive, otherwise CGST rate plus SGST
                    // rate. For example, CGST 9 and SGST 9 give 18.00, and IGST 12 gives 12.00.
                    strBuilder.AppendFormat("CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,3)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,3))), 0) as decimal(20,2)) END as Rate,", iYearId);
                    // ValidRate is 1 only when the sum of the three rates, each cast to two
                    // decimals, is one of the listed slabs. For example, 9 + 9 = 18.00 gives 1,
                    // and 9 + 8 = 17.00 gives 0.
                    strBuilder.AppendFormat("CASE WHEN (ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput2,0) as decimal(20,2))), 0)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,", iYearId);
                    strBuilder.AppendFormat("CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(TBS.mVal0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(TBS.mVal1,0) as decimal(20,2)) SGSTAmount,CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(TBS.mVal2,0) as decimal(20,2)) IGSTAmount,", iYearId);

                    // TaxableValue is worked back from the tax as 100 / rate * tax. It uses IGST
                    // when the IGST rate is positive and CGST plus SGST otherwise. For example,
                    // IGST rate 18 and IGST amount 180 give 100 / 18 * 180 = 1000.00. NULLIF turns
                    // a zero rate or a zero tax into NULL so that the division cannot fail, and
                    // ISNULL then returns 0. The SUMs run over each group, which is keyed by
                    // data.iBodyId.
                    strBuilder.AppendFormat("CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(TBS.mInput2) as decimal(20, 2))), 0) * NULLIF((+cast(SUM(TBS.mVal2) as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(TBS.mInput0) as decimal(20, 3)) + cast(SUM(TBS.mInput1) as decimal(20, 3))), 0) * NULLIF((+cast(SUM(TBS.mVal0) as decimal(20, 2)) + cast(SUM(TBS.mVal1) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearId);
                    strBuilder.AppendFormat("ISNULL(CAST(ABS(a.mGross) as decimal(20, 2)),0) Gross,", iYearId);

                    // BillDate is converted by fGST_GetDate only when a nonzero value is stored;
                    // otherwise it is an empty string.
                    strBuilder.Append("ISNULL(tbody.BillNo, '') as BillNo,case when (ISNULL(tbody.BillDate,0) <> 0) then dbo.fGST_GetDate(tbody.BillDate) else '' end BillDate,ISNULL(tbody.VNO, '') as VNo,");
                    // VNO is split at its first colon. The part before it becomes AdjInvVt, which
                    // the outer join matches to cv.sAbbr, and the part after it becomes AdjInvNo.
                    // For example, 'PUR:15' gives 'PUR' and '15'. SUBSTRING starts at 0, so a
                    // length equal to the colon's position returns exactly the characters before
                    // the colon. With no colon, AdjInvVt is empty and AdjInvNo is the whole value.
                    strBuilder.Append("CASE WHEN (ISNULL(tbody.VNO, '') <> '') THEN (SUBSTRING(tbody.VNO,0,CHARINDEX(':',tbody.VNO))) ELSE '' END as AdjInvVt,");
                    strBuilder.Append("CASE WHEN (ISNULL(tbody.VNO, '') <> '') THEN (SUBSTRING(tbody.VNO,CHARINDEX(':',tbody.VNO) + 1,LEN(tbody.VNO))) ELSE '' END as AdjInvNo");

                    // Data rows join the current year's header by iHeaderId. Item, product, unit,
                    // extension and tax-screen rows are LEFT JOINed by body id, so a line that has
                    // none of them still appears, with the ISNULL defaults.
                    strBuilder.AppendFormat(" FROM tCore_Header_{0}  ", iYearId);
                    strBuilder.AppendFormat(" JOIN cCore_Vouchers_{0} v on v.iVoucherType=tCore_Header_{0}.iVoucherType ", iYearId);
                    strBuilder.AppendFormat(" JOIN tCore_Data_{0} data on data.iHeaderId=tCore_Header_{0}.iHeaderId ", iYearId);
                    strBuilder.AppendFormat(" LEFT JOIN tCore_Indta_{0} a on a.iBodyId= data.iBodyId ", iYearId);
                    strBuilder.AppendFormat(" LEFT JOIN vmCore_Product p on p.iMasterId=a.iProduct", iYearId);
                    //Joining for UOM
                    strBuilder.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = a.iUnit", iYearId);
                    // Two placeholders: {0} is the RCM voucher type and {1} is the year, which
                    // together name that voucher type's extension tables. BillNo, BillDate and VNO
                    // come from tbody.
                    strBuilder.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                    strBuilder.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = data.iBodyId", iVoucherType, iYearId);
                    //Joining for Tax Amount
                    strBuilder.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} TBS on TBS.iBodyId=data.iBodyId ", iYearId);

                    // sSEDate is inserted verbatim as the first WHERE condition, so it must be a
                    // complete SQL predicate. The iYearId argument is not used by this format.
                    strBuilder.AppendFormat("WHERE {0} ", sSEDate, iYearId);
                    // Only authorised lines (iAuthStatus = 1) on headers that are not suspended
                    // are read.
                    strBuilder.AppendFormat(" AND data.iAuthStatus = 1  AND tCore_Header_{0}.bSuspended = 0", iYearId);
                    // Headers whose integer date lies strictly between the two literal bounds are
                    // excluded.
                    strBuilder.AppendFormat(" AND (tCore_Header_{0}.iDate <= 132188684 OR tCore_Header_{0}.iDate >= 132317697) ", iYearId);

                    // Every column the SELECT uses outside an aggregate must appear here or in the
                    // branches below, so a column added above needs a matching entry in the GROUP
                    // BY.
                    strBuilder.AppendFormat(" GROUP BY data.iBodyId,v.sName,tCore_Header_{0}.iVoucherType ,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,data.mAmount2,p.ProductCategory,TBS.mInput0,TBS.mInput1,TBS.mInput2,a.fQuantity,a.mGross,p.iDefaultBaseUnitName,TBS.mVal0,TBS.mVal1,TBS.mVal2, ", iYearId);
                    if (bProdService)
                    {
                        strBuilder.AppendFormat("p.HSNSAC,", string.Empty);
                    }
                    else
                    {
                        strBuilder.AppendFormat("p.iProductType,", string.Empty);
                    }
                    if (bReportUOM)
                    {
                        strBuilder.AppendFormat("a.fQuantityInBase,p.iDefaultBaseUnitName,", iYearId);
                    }
                    else
                    {
                        strBuilder.AppendFormat("a.fQuantity,mCore_Units.sName,", iYearId);
                    }
                    strBuilder.AppendFormat("tbody.BillNo,tbody.BillDate,tbody.VNO", string.Empty);
                    // Closes the derived table as a and joins the voucher list by abbreviation,
                    // which fills RefAdjVType, RefAdjVName and PurType.
                    strBuilder.AppendFormat(")a LEFT JOIN cCore_Vouchers_{0} cv ON cv.sAbbr = a.AdjInvVt", iYearId);

                    string strTmpQuery = strBuilder.ToString();
                    // GetData returns null when the query fails. The error is then logged and
                    // passed back, and the method returns null. A result with no tables leaves
                    // dtInvoices empty.
                    DataSet dsDataSetSales = objBLReg.GetData(strTmpQuery, ref strFailure, iCompId);
                    if (dsDataSetSales != null)
                    {
                        if (dsDataSetSales.Tables.Count > 0)
                        {
                            dtInvoices = dsDataSetSales.Tables[0];
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString()
                             + " [BLGSTR4] GetSelfInvoices - Query Error : " + strFailure);
                        strError = strFailure;
                        return null;
                    }
                }
                else
                {
                    // A missing RCM voucher type is only logged. The empty table is still
                    // returned, and strError is left unchanged.
                    FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString()
                         + " [BLGSTR4] GetSelfInvoices - Self Invoices not created. ");
                }
                return dtInvoices;
            }
            catch (Exception ex)
            {
                // Any exception is logged and its message returned through strError, with null as
                // the result.
                FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString()
                     + " [BLGSTR4] Get3BSelfInvoices : "
                     + ex.Message);
                strError = ex.Message;
                return null;
            }
        }


        #region GET_DATA_FROM_POS
        /// <summary>
        /// Reads the business type, place-of-supply state and GSTIN of the party on vouchers that
        /// match sCondition, and returns only the first row's business type and state.
        /// iShippingDetails chooses the source of the state. A value of 1, with a tag index of zero
        /// or more, reads the shipping address master when that tag has a table name. A value of 2
        /// reads StateName from the voucher header. Any other value reads the account's GST state.
        /// </summary>
        public List<AdjustedInvoiceData> GetAdjustedInvoicePOS(int iCompId, bool bSubLedger, int iVoucherType, string sCondition, int iShippingDetails, int iShippingAddrSeparateMaster, ref string strError)
        {
            try
            {
                string strTmpQuery = string.Empty;
                string strFailure = string.Empty;
                string strSubQuery1 = string.Empty;
                string strStateFields = string.Empty;
                string strJoins = string.Empty;

                StringBuilder strFields = new StringBuilder();

                List<AdjustedInvoiceData> lstData = new List<AdjustedInvoiceData>();
                //Get the iYearID
                int iYearId = GetiYearID.iYearID;

                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP. A NULL counts as 0, so a
                // voucher with no party gives B2B. DISTINCT collapses the identical rows produced
                // by several body lines.
                strFields.Append("SELECT DISTINCT CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE '' END as BusinessType");

                if ((iShippingDetails == 1) && (iShippingAddrSeparateMaster > -1))
                {
                    string strShpMaster = string.Empty;
                    bool bIsAddrTag = false;
                    // Only the first returned tag is used. Its TableName, prefixed with v, names
                    // the shipping address view joined below.
                    List<TagDetails> lstTags = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref strFailure);
                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            strShpMaster = lstTags[0].TableName;
                            if (!string.IsNullOrEmpty(strShpMaster))
                            {
                                bIsAddrTag = true;
                            }
                        }
                    }

                    if (bIsAddrTag)
                    {
                        // The shipping address is found through the body tag column iTag<N>, where
                        // N is iShippingAddrSeparateMaster. Its StateName then links to the state
                        // master.
                        strJoins += " LEFT JOIN tCore_Data_Tags_" + iYearId.ToString() + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        strJoins += " LEFT JOIN v" + strShpMaster + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster.ToString();
                        strJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        // State is the text that fGST_GetPOS returns for the state's TIN, and only
                        // when a state id is set. iState is the TIN itself, with an empty TIN read
                        // as 0.
                        strStateFields += " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    }
                    else
                    {
                        strJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        strStateFields += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    strJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    strStateFields += " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                }
                else
                {
                    strJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    strStateFields += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                }

                // The trailing comma joins the GSTIN column appended next. Every branch above
                // fills strStateFields, so the fallback with an empty State and iState 0 is used
                // only if those branches change.
                if (!string.IsNullOrEmpty(strStateFields.Trim()))
                {
                    strFields.Append(strStateFields + ",");
                }
                else
                {
                    strFields.Append(",'' State,0 iState,");
                }

                strSubQuery1 += strFields.ToString();

                strSubQuery1 += "ISNULL(bookac.GSTIN,'') GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers";

                // The select list moves into strTmpQuery, and strSubQuery1 is reused for the FROM,
                // the joins and the WHERE.
                strTmpQuery = strSubQuery1;

                strSubQuery1 = string.Empty;

                #region Query Other Columns

                strSubQuery1 += " FROM tCore_Header_" + iYearId;
                strSubQuery1 += " JOIN tCore_Data_" + iYearId + " tbody ON tbody.iHeaderId = tCore_Header_" + iYearId + ".iHeaderId";

                // For sub-ledger parties, the party is read from body tag column iTag50; otherwise
                // it comes from the body's iBookNo account. Either way, the alias bookac is the
                // one the earlier columns and state joins refer to.
                if (bSubLedger)
                {
                    strSubQuery1 += " LEFT JOIN tCore_Data_Tags_" + iYearId + " subledgertag ON (subledgertag.iBodyId = tbody.iBodyId)";
                    strSubQuery1 += " LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag" + 50 + " ";
                }
                else
                {
                    strSubQuery1 += " LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tbody.iBookNo";
                }

                strSubQuery1 += "  JOIN cCore_Vouchers_" + iYearId + " ON cCore_Vouchers_" + iYearId + ".iVoucherType = tCore_Header_" + iYearId + ".iVoucherType";
                // The iShippingDetails 2 branch reads StateName from theader, so this join is
                // needed whenever that branch is chosen.
                strSubQuery1 += " LEFT JOIN tCore_HeaderData" + iVoucherType + "_" + iYearId + " theader ON theader.iHeaderId = tCore_Header_" + iYearId + ".iHeaderId";

                // The state joins refer to tbody, theader and bookac, so they are appended after
                // those aliases are joined. SQL binds an ON clause only to tables that appear
                // before it.
                if (!string.IsNullOrEmpty(strJoins))
                {
                    strSubQuery1 += " " + strJoins;
                }

                // sCondition is wrapped in parentheses so that an OR inside it cannot escape the
                // AND that follows.
                if (!string.IsNullOrEmpty(sCondition))
                {
                    strSubQuery1 += " WHERE (" + sCondition + ") AND";
                }
                else
                {
                    strSubQuery1 += " WHERE";
                }
                // Only parties with iTreeId 0, or no party at all, are kept.
                strSubQuery1 += " (ISNULL(bookac.iTreeId, 0) = 0)";

                #endregion



                strTmpQuery += strSubQuery1;
                // A null DataSet means the query failed. strError gets the message, and an empty
                // list is returned instead of null.
                DataSet dsData = objBLReg.GetData(strTmpQuery, ref strFailure, iCompId);
                if (dsData != null)
                {
                    // Only row 0 is read, so when the matching vouchers have different parties or
                    // states, the first row returned decides. iState comes from the TIN column.
                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        AdjustedInvoiceData objData = new AdjustedInvoiceData();
                        objData.BusinessType = Convert.ToString(dsData.Tables[0].Rows[0]["BusinessType"]);
                        objData.State = Convert.ToString(dsData.Tables[0].Rows[0]["State"]);
                        objData.iState = Convert.ToInt32(dsData.Tables[0].Rows[0]["iState"]);
                        lstData.Add(objData);

                    }
                }
                else
                {
                    strError = strFailure;
                }   //else of Query result
                return lstData;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported through strError, and null is returned,
                // unlike the empty list returned on a query failure.
                FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString()
                     + " [BLGSTR4] GetAdjustedInvoicePOS : "
                     + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion




        #region
        /// <summary>
        /// Function used to log the results of the GSTR4 Upload
        /// </summary>
        /// <param name="sMessage">Message to log</param>
        /// <param name="sFileName">Name of the file to be created</param>
        /// <param name="bOPen">Flag whether the log file needs to be opened</param>
        public void GSTR4UploadLogOpen(string sMessage, string sFileName, bool bOPen)
        {
            try
            {
                // The message is written first so that the file opened next already contains it.
                GSTR4UploadLog(sMessage, sFileName);
                if (bOPen == true)
                {
                    GSTR4LogOpen(sFileName);
                }
            }            
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString()
                  + " [BLGSTR4] GSTR4UploadLogOpen : "
                  + ex.Message);
            }
        }

        /// <summary>
        /// To Record log Information.
        /// </summary>
        public void GSTR4UploadLog(string content, string sFileName)
        {
            // Logs go to a DradeVelLog folder under the application base directory, which is
            // created on first use. This method catches nothing; GSTR4UploadLogOpen logs any
            // exception it raises.
            string folderName = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"DradeVelLog";

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            // An existing file with this name is deleted first, so each call leaves a file that
            // holds only this message, and the seek to the end has nothing to skip.
            if (File.Exists(@"" + folderName + @"\" + sFileName) == true)
            {
                File.Delete(@"" + folderName + @"\" + sFileName);
            }
            string PathFilePath = @"" + folderName + @"\" + sFileName;
            FileStream fs = new FileStream(PathFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);

            // Every line break in content is followed by a date-time stamp and [GSTR4], so each
            // line of a multi-line message is stamped. For example, "a" NewLine "b" is written as
            // two stamped lines.
            content = content.Replace(System.Environment.NewLine, System.Environment.NewLine + System.DateTime.Now.ToShortDateString() + "-" + System.DateTime.Now.ToShortTimeString() + " [GSTR4] ");
            m_streamWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [GSTR4] " + content);
            m_streamWriter.Flush();
            // Closing the writer also closes the underlying FileStream.
            m_streamWriter.Close();
        }
        #endregion

        #region
        /// <summary>
        /// Function to open the GSTR4 Log
        /// </summary>
        /// <param name="sFileName">Name of the file to be opened</param>
        public void GSTR4LogOpen(string sFileName)
        {
            // The folder is created if needed, but the file itself is not checked before it is
            // opened.
            string folderName = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"DradeVelLog";

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
            string PathFilePath = @"" + folderName + @"\" + sFileName;
            // Process.Start with a file path opens the file in the program associated with its
            // type.
            System.Diagnostics.Process.Start(PathFilePath);
        }
        #endregion
    }

}
