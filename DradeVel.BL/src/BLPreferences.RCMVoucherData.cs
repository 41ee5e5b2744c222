/*
 * Reads a voucher type's GST section preferences to learn which screen columns hold tax rates, tax
 * amounts and taxable values, then queries purchase and payment vouchers into ClsRMCVoucherData
 * lists using those columns. GetRMCSectionDetailsColumnVlaues encodes the mapping as label,column
 * pairs joined by ^. The two voucher data methods parse that format back into SELECT aliases, so
 * their column strings must come from it or follow its format. All queries go through
 * objBLReg.GetData against tables suffixed with GetiYearID.iYearID, and objBLGen's sub-ledger
 * setting switches the vendor joins and filters. Methods returning int report failure as 0 with
 * strError set; list methods return null when an exception is caught.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// For Selecting Column values from Preference section for RMC details 
        /// </summary>
        /// <param name="sColumnQry">out ParaGST_IntType, pass empty string and OutPut Rate Column values</param>
        /// <param name="sColumnAmtQry">out ParaGST_IntType, pass empty string and OutPut Amount Column values</param>
        public int GetRMCSectionDetailsColumnVlaues(int iCompId, int iVoucherType, ref string sColumnQry, ref string sColumnAmtQry, ref string strError)
        {
            // Stays 0 unless the count query finds a section row for the voucher type, and becomes
            // the return value, so callers get 1 when the strings were built and 0 when they were
            // not.
            int iMapCount = 0;
            try
            {
                string strError1 = string.Empty;
                string sQry = string.Empty;
                // The CASE folds any count into 0 or 1, so iMapCount can only be 0 or 1. The table
                // is picked by year id suffix; for example, year id 5 gives cGST_Sections_5.
                sQry = "select  CASE WHEN COUNT(1) > 0 THEN 1 ELSE 0 END AS  Vouchers from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString();
                DataSet ds = objBLReg.GetData(sQry, ref strError1, iCompId);
                // A null DataSet leaves iMapCount at 0, so a failed count query is reported with
                // the not-mapped message rather than the GetData error.
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iMapCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                if (iMapCount == 1)
                {
                    sQry = "select sd.* from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd on s.iSId=sd.iSId";
                    // Only the seven rate, amount and taxable value parameters are fetched. Each
                    // row's sColumn names the screen column that stores that value.
                    sQry = sQry + " where s.iVoucherType=" + iVoucherType.ToString() + " and (sd.sParameterName = 'crt' OR sd.sParameterName = 'srt' OR sd.sParameterName = 'irt' OR sd.sParameterName = 'camt' OR sd.sParameterName = 'samt' OR sd.sParameterName = 'iamt' OR sd.sParameterName = 'txval')";
                    DataSet dsSectionDetails = objBLReg.GetData(sQry, ref strError1, iCompId);
                    if (dsSectionDetails != null)
                    {
                        // Each matching row adds a label,column pair, with pairs joined by ^; for
                        // example, sColumnQry becomes CGSTInp,RateC^SGSTInp,RateS^IGSTInp,RateI.
                        // The crt and camt branches assign instead of append, discarding anything
                        // before them, including the caller's input, so the final text depends on
                        // the order the rows arrive in.
                        for (int i = 0; i < dsSectionDetails.Tables[0].Rows.Count; i++)
                        {
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "crt")
                            {
                                sColumnQry = "CGSTInp";
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "srt")
                            {
                                // Appends with a leading ^. If no crt row came first and the
                                // caller passed an empty string, the result starts with ^; the
                                // voucher data methods split on ^ and skip segments whose label
                                // they do not know.
                                sColumnQry = sColumnQry + "^" + "SGSTInp";
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "irt")
                            {
                                sColumnQry = sColumnQry + "^" + "IGSTInp";
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "camt")
                            {
                                sColumnAmtQry = "CGST";
                                sColumnAmtQry = sColumnAmtQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "samt")
                            {
                                sColumnAmtQry = sColumnAmtQry + "^" + "SGST";
                                sColumnAmtQry = sColumnAmtQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "iamt")
                            {
                                sColumnAmtQry = sColumnAmtQry + "^" + "IGST";
                                sColumnAmtQry = sColumnAmtQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "txval")
                            {
                                sColumnAmtQry = sColumnAmtQry + "^" + "txval";
                                string val = Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                                // For the taxable value, the column name has Input replaced by
                                // Val, so TaxableInput becomes TaxableVal. A blank sColumn is kept
                                // as is, leaving txval followed by a comma and nothing.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"])))
                                {
                                    val = Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]).Replace("Input", "Val");
                                }
                                sColumnAmtQry = sColumnAmtQry + "," + val;
                            }
                        }
                    }
                    else
                    {
                        // Reached only when the detail query fails: the GetData error is passed
                        // back and 0 returned even though the voucher type is mapped.
                        strError = strError1;
                        return 0;
                    }
                }
                else
                {
                    strError = "Against voucher ( i.e. " + iVoucherType.ToString() + ") is does not mapped in preferences level";
                    return 0;
                }
                // Here iMapCount is 1. A mapped voucher type with no matching detail rows still
                // returns 1 and leaves both strings as the caller passed them.
                return iMapCount;

            }
            catch (Exception e)
            {
                // Any exception, such as a missing sParameterName or sColumn column, is logged
                // with a timestamp and the method name; its message goes to strError and 0 is
                // returned.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRMCSectionDetailsColumnVlaues : " + e.Message);
                strError = e.Message;
                return 0;
            }
        }
        /// <summary>
        /// Select sparameterName and sFocusFieldName from preference section RMC
        /// </summary>
        public List<IDNameTag> GetRMCSectionDetailsRateColumns(int iCompId, int iVoucherType, ref string strError)
        {
            // Filled with one entry per matching detail row: Name holds the parameter code, such
            // as crt, and Tag holds its sFocusFieldName.
            List<IDNameTag> lRateColumns = new List<IDNameTag>();
            try
            {
                string strError1 = string.Empty;
                string sQry = string.Empty;
                int iYearID = GetiYearID.iYearID;
                sQry = "select sParameterName,sFocusFieldName from cGST_Sections_" + iYearID.ToString() + " s Join cGST_Sectiondetails_" + iYearID.ToString() + " sd on s.iSId=sd.iSId";
                // Unlike the column-string method, the amount parameters camt, samt and iamt are
                // left out, so only rate and taxable value entries come back. There is no mapping
                // check, so an unmapped voucher type simply matches no rows.
                sQry = sQry + " where s.iVoucherType=" + iVoucherType.ToString() + " and (sd.sParameterName = 'crt' OR sd.sParameterName = 'srt' OR sd.sParameterName = 'irt' OR sd.sParameterName = 'txval')";
                DataSet dsSectionDetails = objBLReg.GetData(sQry, ref strError1, iCompId);
                // A null DataSet and an unmapped voucher type both give an empty list, and
                // strError is not set in either case.
                if (dsSectionDetails != null)
                {
                    if (dsSectionDetails.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < dsSectionDetails.Tables[0].Rows.Count; j++)
                        {
                            IDNameTag rateColumn = new IDNameTag();
                            DataRow dr = dsSectionDetails.Tables[0].Rows[j];
                            rateColumn.Name = Convert.ToString(dr["sParameterName"]);
                            rateColumn.Tag = Convert.ToString(dr["sFocusFieldName"]);
                            lRateColumns.Add(rateColumn);
                        }
                    }
                }
                return lRateColumns;

            }
            catch (Exception e)
            {
                // Null is returned only from here, with strError holding the exception message.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRMCSectionDetailsRateColumns : " + e.Message);
                strError = e.Message;
                return null;
            }
        }
        /// <summary>
        /// For Selecting Column values from Preference section for RCM PURCHASE Invoice details
        /// </summary>
        /// <param name="sColumnQry">out ParaGST_IntType, pass empty string and OutPut Rate Column values</param>
        public int GetRCMPurSectionDetailsColumns(int iCompId, int iVoucherType, ref string sColumnQry, ref string strError)
        {
            // Same 0-or-1 mapping flag as in GetRMCSectionDetailsColumnVlaues; 1 is returned only
            // when the voucher type has section rows and the detail query succeeds.
            int iMapCount = 0;
            try
            {
                string strError1 = string.Empty;
                string sQry = string.Empty;
                sQry = "select  CASE WHEN COUNT(1) > 0 THEN 1 ELSE 0 END AS  Vouchers from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVoucherType.ToString();
                DataSet ds = objBLReg.GetData(sQry, ref strError1, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iMapCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                if (iMapCount == 1)
                {
                    sQry = "select sd.* from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd on s.iSId=sd.iSId";
                    // All detail rows of the voucher type are fetched, not just camt and samt, but
                    // only those two parameters are used below.
                    sQry = sQry + " where s.iVoucherType=" + iVoucherType.ToString();
                    DataSet dsSectionDetails = objBLReg.GetData(sQry, ref strError1, iCompId);
                    if (dsSectionDetails != null)
                    {
                        // Builds focusField,column^focusField,column from the camt row and then
                        // the samt row. For example, focus fields CGST and SGST on columns AmtC
                        // and AmtS give CGST,AmtC^SGST,AmtS.
                        for (int i = 0; i < dsSectionDetails.Tables[0].Rows.Count; i++)
                        {
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "camt")
                            {
                                // Here the field name comes from sFocusFieldName instead of a
                                // fixed label.
                                sColumnQry = Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sFocusFieldName"]) ?? "";
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }

                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "samt")
                            {
                                sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sFocusFieldName"]);
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                                // The loop ends at the first samt row. A camt row returned after
                                // it is never read, and sColumnQry then holds the caller's input
                                // followed by the ^ samt pair.
                                break;
                            }
                        }
                    }
                    else
                    {
                        strError = strError1;
                        return 0;
                    }
                    // Returned inside the mapped branch, so a mapped voucher type with no camt or
                    // samt rows still gives 1 and leaves sColumnQry unchanged.
                    return iMapCount;
                }
                else
                {
                    strError = "Against voucher ( i.e. " + iVoucherType.ToString() + ") is does not mapped in preferences level";
                    return 0;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged, copied to strError and reported as 0, which callers
                // receive just like an unmapped voucher type.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMPurSectionDetailsColumns : " + e.Message);
                strError = e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Method to get RCM Purchase Vourchers List
        /// </summary>
        /// <param name="iVType">GSTVoucherTypes(i.e 1025)</param>
        /// <param name="iFDate">From Date</param>
        /// <param name="iTDate">To Date</param>
        /// <param name="sRatesColumnNames">sColumn Names(i.e Rate Column)</param>
        /// <param name="sRatesAmtQry">sColumn Names(i.e Amount Column)</param>
        public List<ClsRMCVoucherData> GetRCMExistPurchaseVoucherData(int iCompId, int iVType, int iFDate, int iTDate, string sRatesColumnNames, string sRatesAmtQry, bool bMEntity, string sTagColumn, string sFATagCondition, bool bReverseCharge = false, int iRCMEnableAppDate = 0,string sVendorMasterIds="")
        {
            // Rows are appended in query order. The list is returned empty when the query succeeds
            // with no rows, and null on any failure.
            List<ClsRMCVoucherData> lVouchers = new List<ClsRMCVoucherData>();
            ClsRMCVoucherData voucher = new ClsRMCVoucherData();
            int iYearID = GetiYearID.iYearID;
            string stError = string.Empty;
            string sAmt = string.Empty;
            string sSelfInvoiceSeries = string.Empty;
            int iTAccRef = 0;
            try
            {
                string sCol = string.Empty;
                string sAmtQ = string.Empty;
                // Each known label maps its column to a fixed alias; for example,
                // CGSTInp,RateC^SGSTInp,RateS gives ibs.RateC  CGST,ibs.RateS  SGST. Unknown or
                // empty segments are skipped. temp[1] is read only for known labels, so a known
                // label without a comma throws and the method returns null.
                string[] sRateArr = sRatesColumnNames.Split('^');
                for (int i = 0; i < sRateArr.Length; i++)
                {
                    string[] temp = sRateArr[i].Split(',');
                    if (temp[0].Trim() == "CGSTInp")
                    {
                        // CGSTInp starts sCol afresh, so any alias placed before it in the string
                        // is dropped; later entries are added after a comma.
                        sCol = "ibs." + temp[1].Trim() + "  CGST";
                    }
                    if (temp[0].Trim() == "SGSTInp")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + "  SGST";
                    }
                    if (temp[0].Trim() == "IGSTInp")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + "  IGST";
                    }
                }
                bool isTXVal = false;
                string sTaxableAmt = string.Empty;
                // The amount string adds the CGSTAmount, SGSTAmount and IGSTAmount aliases and
                // builds sAmtQ, an ISNULL sum of the tax amount columns used to derive the taxable
                // amount.
                string[] sAmtArr = sRatesAmtQry.Split('^');
                for (int i = 0; i < sAmtArr.Length; i++)
                {
                    string[] temp = sAmtArr[i].Split(',');
                    if (temp[0].Trim() == "CGST")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + " CGSTAmount";
                        // CGST likewise resets sAmtQ, so SGST and IGST terms survive in it only
                        // when they follow CGST in the string.
                        sAmtQ = "Isnull(ibs." + temp[1].Trim() + ",0)";
                    }
                    if (temp[0].Trim() == "SGST")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + " SGSTAmount";
                        sAmtQ = sAmtQ + "+Isnull(ibs." + temp[1].Trim() + ",0)";
                    }
                    if (temp[0].Trim() == "IGST")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + " IGSTAmount";
                        sAmtQ = sAmtQ + "+Isnull(ibs." + temp[1].Trim() + ",0)";
                    }
                    if (temp[0].Trim() == "txval")
                    {
                        isTXVal = true;
                        // When a txval column is configured, it is read directly as Amount and the
                        // derived amount below is not added.
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + " Amount";
                    }
                }
                // sCol receives every rate and amount alias, so it is empty only when neither
                // string held a known label. That case is logged as unmapped and null is returned.
                if (sCol == "" && sAmtQ == "")
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMExistPurVoucherData : Vouchertype (i.e " + iVType.ToString() + ") is does not mapped in preferences level. ");
                    return null;
                }

                if (!isTXVal)
                {
                    // Without a taxable value column, Amount is the line's mAmount2 less the tax
                    // amounts; for example, 1180 with CGST 90 and SGST 90 gives 1000.
                    sCol = sCol + "," + " data.mAmount2-" + "(" + sAmtQ + ")" + " Amount";
                }

                bool bSubLedgerEnabled = false;
                string sSLIds = string.Empty;
                //Check is SubLedger is Enabled on GST or Not
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                {
                    bSubLedgerEnabled = true;
                }
                DataSet ds = null;

                //For a particular Voucher(i.e 1025)
                string strQry = string.Empty;
                string sWhereClause = string.Empty;
                if (iRCMEnableAppDate > 0)
                {
                    // A positive iRCMEnableAppDate adds a lower bound on the voucher date on top
                    // of the iFDate to iTDate range; 0 or less adds none.
                    sWhereClause = " and h.iDate >= " + iRCMEnableAppDate.ToString();
                }

                // bReverseCharge keeps only products whose ProductCategory is 4, and otherwise
                // every other category. A NULL category fails both SQL tests, so such lines are
                // dropped either way.
                if (bReverseCharge)
                {
                    sWhereClause = sWhereClause +" and (mup.ProductCategory = 4)";
                } else
                {
                    sWhereClause = sWhereClause + " and (mup.ProductCategory <> 4)";
                }

                // The vendor filter applies only when ids are passed and ToIdList keeps at least
                // one of them. With sub-ledgers the vendor tag column is matched; otherwise the
                // account column is matched.
                string sVendorIds = string.IsNullOrEmpty(sVendorMasterIds) ? "" : ToIdList(sVendorMasterIds);
                if (sVendorIds != "")
                {
                    if (bSubLedgerEnabled)
                    {
                        // This filter uses the vendor tag column of subledgertag, which is joined
                        // only in the sub-ledger branch further down.
                        sWhereClause = sWhereClause + " and subledgertag.iTag" + ((int)imap_Tags.Vendor).ToString() + " IN (" + sVendorIds + ")";
                    }
                    else
                    {
                        // Without sub-ledgers the ids are matched against data.iBookNo, the same
                        // column the Account name is looked up by.
                        sWhereClause = sWhereClause + " and data.iBookNo IN (" + sVendorIds + ")";
                    }
                }

                StringBuilder sb = new StringBuilder();
                // sMonth and sYear are two-digit month and four-digit year text taken from the
                // integer date through dbo.fGST_IntToDate, and empty text when iDate is 0 or NULL.
                sb.AppendFormat("SELECT h.iDate,case when (ISNULL(h.iDate,0) <> 0) then FORMAT(CONVERT(date,dbo.fGST_IntToDate(h.iDate), 105),'MM') else '' end as sMonth,");
                sb.AppendFormat("case when(ISNULL(h.iDate, 0) <> 0) then FORMAT(CONVERT(date, dbo.fGST_IntToDate(h.iDate), 105), 'yyyy') else '' end as sYear,h.iVoucherType vType,vou.sName VoucherName,h.sVoucherNo VNO,ISNULL(hd.BillNo,'') BillNo,ISNULL(hd.BillDate,0) BillDate,data.iBookNo,i.iProduct,i.fQuantity,i.iUnit,");
                sb.AppendFormat("mup.sName Product,mup.ProductCategory,mup.iDefaultBaseUnitName FUnits,hd.sNarration, '' Remarks,");
                if (bSubLedgerEnabled)
                {
                    sb.AppendFormat("subledger.iMasterId iSubLedger,subledger.sName Account,");
                }
                else
                {
                    // Without sub-ledgers iSubLedger is a constant 0 and Account comes from the
                    // account master, so the reader below sees the same column names in both
                    // modes.
                    sb.AppendFormat("0 iSubLedger,mua.sName Account,");
                }
                sb.AppendFormat("{0},", sCol);
                // sCol is followed by a comma and then sTagColumn, so sTagColumn must be a
                // non-empty select fragment. It is the only source of the iTagValue column the
                // reader requires.
                sb.AppendFormat("{0}", sTagColumn);
                sb.AppendFormat(" FROM tCore_Header_{0} h", iYearID);
                sb.AppendFormat(" JOIN tCore_Data_{0} data on data.iHeaderId = h.iHeaderId ", iYearID);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} vou on vou.iVoucherType = h.iVoucherType ", iYearID);
                sb.AppendFormat(" JOIN cGST_Sections_{0} s on s.iVoucherType = h.iVoucherType ", iYearID);
                sb.AppendFormat(" JOIN tCore_Indta_{0} i on i.iBodyId = data.iBodyId ", iYearID);
                sb.AppendFormat(" JOIN tCore_IndtaBodyScreenData_{0} ibs  on ibs.iBodyId = data.iBodyId ", iYearID);
                // The header data table name includes the voucher type; for example, iVType 1025
                // with year id 5 gives tCore_HeaderData1025_5.
                sb.AppendFormat(" JOIN tCore_HeaderData{1}_{0} hd on hd.iHeaderId = h.iHeaderId ", iYearID, iVType);
                // Product and account are left joined, but the iTreeId = 0 tests in the WHERE
                // clause drop lines whose product or account has no match, since NULL never equals
                // 0.
                sb.AppendFormat(" LEFT JOIN vmCore_Product mup on i.iProduct = mup.iMasterId ", iYearID);
                sb.AppendFormat(" LEFT JOIN vmCore_Account mua on mua.iMasterId = data.iBookNo ", iYearID);
                if (bSubLedgerEnabled)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = data.iBodyId)", iYearID);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearID, (int)imap_Tags.Vendor);
                    // Only vendors whose GSTIN is empty or NULL are kept: taken from the
                    // sub-ledger when sub-ledgers are enabled, and from the account otherwise.
                    sWhereClause += " AND (subledger.GSTIN = '' or subledger.GSTIN is null)";
                    sWhereClause = sWhereClause + " AND (subledger.iTreeId = 0)";
                }
                else
                {
                    sWhereClause += " AND (mua.GSTIN = '' or mua.GSTIN is null)";
                }
                // The mask keeps bits 8 to 15 of the voucher type, which must fall in one of the
                // listed values as well as equal iVType. BETWEEN makes the date range inclusive at
                // both ends.
                sb.AppendFormat(" WHERE h.iVoucherType&0xff00 in (768,1280,2304,2560,7936,8192) and h.iVoucherType = {0} and h.iDate between {1} and {2} ", iVType, iFDate, iTDate);
                // Only headers with bVersion and bSuspended both false, and lines with iAuthStatus
                // 1, are read.
                sb.AppendFormat(" AND h.bVersion = {0} and h.bSuspended = {1} and data.iAuthStatus = 1", (int)enumBool.False, (int)enumBool.False);
                sb.AppendFormat(" AND (mup.iTreeId = 0) AND (mua.iTreeId = 0)", (int)enumBool.False);
                // sFATagCondition and the built where text are appended verbatim, so
                // sFATagCondition must be empty or begin with AND.
                sb.AppendFormat(" {0}", sFATagCondition);
                sb.AppendFormat(" {0}", sWhereClause);
                // Ordering by length first sorts numeric voucher numbers by value, so 9 comes
                // before 10, which plain text order would reverse.
                sb.AppendFormat(" ORDER BY len(h.sVoucherNo),h.sVoucherNo,h.iDate");
                strQry = sb.ToString();


                ds = objBLReg.GetData(strQry, ref stError, iCompId);
                if (ds != null)
                {
                    // Each numeric column goes through Convert, so a NULL in any of them, such as
                    // an empty tax column, throws and the whole call returns null through the
                    // catch.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // iTAccRef is declared outside the loop, is reset for each row and is set
                        // only when iTagValue is not empty.
                        iTAccRef = 0;
                        if (Convert.ToString(ds.Tables[0].Rows[i]["iTagValue"]) != "")
                        {
                            iTAccRef = Convert.ToInt32(ds.Tables[0].Rows[i]["iTagValue"]);
                        }
                        string sVoucherTypePre = string.Empty;
                        string sVoucherDesc = objBLGen.GetsAbbrByVType(Convert.ToInt32(ds.Tables[0].Rows[i]["vType"]), ref sVoucherTypePre);
                        // The abbreviation from GetsAbbrByVType is joined to the voucher number
                        // with a colon, so PUR and 15 give PUR:15.
                        string sSelfInvoiceNo = sVoucherDesc + ":" + Convert.ToString(ds.Tables[0].Rows[i]["VNO"]);

                        // Rates and amounts come straight from the configured columns. iPurPmtType
                        // is 0 here and 1 in GetRCMExistPaymentVoucherData, which tells entries
                        // from the two methods apart.
                        lVouchers.Add(new ClsRMCVoucherData
                        {
                            Date = Convert.ToInt32(ds.Tables[0].Rows[i]["iDate"]),
                            iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["vType"]),
                            sVoucherName = Convert.ToString(ds.Tables[0].Rows[i]["VoucherName"]),
                            sVNO = Convert.ToString(ds.Tables[0].Rows[i]["VNO"]),
                            sBillNo = Convert.ToString(ds.Tables[0].Rows[i]["BillNo"]),
                            iBillDate = Convert.ToInt32(ds.Tables[0].Rows[i]["BillDate"]),
                            iBookNo = Convert.ToInt32(ds.Tables[0].Rows[i]["iBookNo"]),
                            iSubLedger = Convert.ToInt32(ds.Tables[0].Rows[i]["iSubLedger"]),
                            sCutsVendor = Convert.ToString(ds.Tables[0].Rows[i]["Account"]),
                            Amount = Convert.ToDecimal(ds.Tables[0].Rows[i]["Amount"]),
                            iProductCode = Convert.ToInt32(ds.Tables[0].Rows[i]["iProduct"]),
                            dQty = Convert.ToDecimal(ds.Tables[0].Rows[i]["fQuantity"]),
                            iUnits = Convert.ToInt32(ds.Tables[0].Rows[i]["iUnit"]),
                            sUnits = Convert.ToString(ds.Tables[0].Rows[i]["FUnits"]),
                            CGST = Convert.ToDecimal(ds.Tables[0].Rows[i]["CGST"]),
                            SGST = Convert.ToDecimal(ds.Tables[0].Rows[i]["SGST"]),
                            IGST = Convert.ToDecimal(ds.Tables[0].Rows[i]["IGST"]),
                            CGSTAmount = Convert.ToDecimal(ds.Tables[0].Rows[i]["CGSTAmount"]),
                            SGSTAmount = Convert.ToDecimal(ds.Tables[0].Rows[i]["SGSTAmount"]),
                            IGSTAmount = Convert.ToDecimal(ds.Tables[0].Rows[i]["IGSTAmount"]),
                            snarration = Convert.ToString(ds.Tables[0].Rows[i]["sNarration"]),
                            sRemarks = Convert.ToString(ds.Tables[0].Rows[i]["Remarks"]),
                            iTagValue = iTAccRef,
                            iPurPmtType = 0,
                            sMonth = Convert.ToString(ds.Tables[0].Rows[i]["sMonth"]),
                            sYear = Convert.ToString(ds.Tables[0].Rows[i]["sYear"]),
                            sProductName = Convert.ToString(ds.Tables[0].Rows[i]["Product"]),
                            iProductCategory = Convert.ToInt32(ds.Tables[0].Rows[i]["ProductCategory"]),
                            SelfInvVoucherNo = sSelfInvoiceNo
                        });
                    }
                }
                else
                {
                    // A failed query is logged with the GetData error and gives null, the same
                    // result as an exception or the unmapped case above.
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMExistPurVoucherData : GetData - " + stError);
                    return null;
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMExistPurVoucherData : " + e.Message);
                lVouchers = null;
                return null;
            }
            return lVouchers;
        }
        /// <summary>
        /// Method to get Voucher List from tCore_Data_YearID
        /// </summary>
        /// <param name="iVType"> iVoucher Type</param>
        /// <param name="iFDate">From Date</param>
        /// <param name="iTDate">To Date</param>
        /// <param name="sRatesColumnNames">sColumn Names</param>
        public List<ClsRMCVoucherData> GetRCMExistPaymentVoucherData(int iCompId, int iVType, int iFDate, int iTDate, string sRatesColumnNames, bool bMEntity, string sTagColumn, string sFATagCondition, bool bReverseCharge = false, int iRCMEnableAppDate = 0, string sVendorMasterIds="")
        {
            // Same return rules as the purchase method: an empty list when no rows match, and null
            // on failure.
            List<ClsRMCVoucherData> lVouchers = new List<ClsRMCVoucherData>();
            ClsRMCVoucherData voucher = new ClsRMCVoucherData();
            int iYearID = GetiYearID.iYearID;
            string stError = string.Empty; decimal dAmt = 0, dIGSTAmount = 0, dCGSTAmount = 0, dSGSTAmount = 0;
            string sAmt = string.Empty;
            try
            {
                string sCol = string.Empty;
                // Only the rate string is used. In this method the configured columns are read as
                // tax amounts, and the rates are derived from them below.
                string[] sRateArr = sRatesColumnNames.Split('^');
                for (int i = 0; i < sRateArr.Length; i++)
                {
                    string[] temp = sRateArr[i].Split(',');
                    if (temp[0].Trim() == "CGSTInp")
                    {
                        sCol = "ibs." + temp[1].Trim() + "  CGST";
                    }
                    if (temp[0].Trim() == "SGSTInp")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + "  SGST";
                    }
                    if (temp[0].Trim() == "IGSTInp")
                    {
                        sCol = sCol + "," + "ibs." + temp[1].Trim() + "  IGST";
                    }
                }
                // An empty sCol means no known label was found; this is logged as unmapped and
                // null is returned.
                if (sCol == "")
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMExistPaymentVoucherData : Vouchertype (i.e " + iVType.ToString() + ") is does not mapped in preferences level. ");
                    return null;
                }

                bool bSubLedgerEnabled = false;
                string sSLIds = string.Empty;
                //Check is SubLedger is Enabled on GST or Not
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                {
                    bSubLedgerEnabled = true;
                }

                DataSet ds = null;
                string strQry = string.Empty;

                string sWhereClause = string.Empty;
                if (iRCMEnableAppDate > 0)
                {
                    sWhereClause = " and h.iDate >= " + iRCMEnableAppDate.ToString();
                }

                if (bReverseCharge)
                {
                    sWhereClause = sWhereClause + " and (mup.ProductCategory = 4)";
                }
                else
                {
                    sWhereClause = sWhereClause + " and (mup.ProductCategory <> 4)";
                }

                string sVendorIds = string.IsNullOrEmpty(sVendorMasterIds) ? "" : ToIdList(sVendorMasterIds);
                if (sVendorIds != "")
                {
                    if (bSubLedgerEnabled)
                    {
                        sWhereClause = sWhereClause + " and subledgertag.iTag" + ((int)imap_Tags.Vendor).ToString() + " IN (" + sVendorIds + ")";
                    }
                    else
                    {
                        // Without sub-ledgers, vendor ids are matched against data.iCode, the
                        // column the Account name is joined on.
                        sWhereClause = sWhereClause + " and data.iCode IN (" + sVendorIds + ")";
                    }
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("SELECT r.iRef,h.iDate,case when (ISNULL(h.iDate,0) <> 0) then FORMAT(CONVERT(date,dbo.fGST_IntToDate(h.iDate), 105),'MM') else '' end as sMonth,case when (ISNULL(h.iDate,0) <> 0) then FORMAT(CONVERT(date,dbo.fGST_IntToDate(h.iDate), 105),'yyyy') else '' end as sYear,h.iVoucherType vType,vou.sName VoucherName,h.sVoucherNo VNO,");
                // Amount is the line's mAmount2 as stored, with no tax deducted. The product comes
                // from the Item column of the voucher type's own line data table.
                sb.AppendFormat("ISNULL(hd.BillNo,'') BillNo,ISNULL(hd.BillDate,0) BillDate,data.iCode Code,data.mAmount2 Amount ,ibs.Item,isNull(ibs.Units,'') FUnits,mup.sName Product,mup.ProductCategory,mup.iDefaultBaseUnit iUnit,");
                sb.AppendFormat("IsNull(hd.sNarration,'') sNarration1,isnull(ibs.sRemarks,'') Remarks,");

                if (bSubLedgerEnabled)
                {
                    sb.AppendFormat("subledger.iMasterId iSubLedger,subledger.sName Account,");
                }
                else
                {
                    sb.AppendFormat("0 iSubLedger,mua.sName Account,");
                }
                sb.AppendFormat("{0},", sCol);
                sb.AppendFormat("{0}", sTagColumn);
                sb.AppendFormat(" FROM tCore_Header_{0} h", iYearID);
                sb.AppendFormat(" JOIN tCore_Data_{0} data on data.iHeaderId = h.iHeaderId ", iYearID);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} vou on vou.iVoucherType = h.iVoucherType ", iYearID);
                sb.AppendFormat(" JOIN tCore_HeaderData{1}_{0} hd on hd.iHeaderId = h.iHeaderId ", iYearID, iVType);
                // Both the header data and line data tables are named by voucher type and year id,
                // so tables for iVType must exist.
                sb.AppendFormat(" JOIN tCore_Data{1}_{0} ibs  on ibs.iBodyId = data.iBodyId ", iYearID, iVType);
                sb.AppendFormat(" LEFT JOIN vmCore_Product mup on ibs.Item = mup.iMasterId ", iYearID);
                sb.AppendFormat(" LEFT JOIN vmCore_Account mua on mua.iMasterId = data.iCode ", iYearID);
                // Cross references are left joined and the WHERE clause requires r.iRef, so only
                // lines with a cross reference are kept. A line with several references yields one
                // row per reference.
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} r on r.iBodyId = data.iBodyId and (r.iRefType = {1})", iYearID, (int)enumRefType.CrossRef);
                if (bSubLedgerEnabled)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = data.iBodyId)", iYearID);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearID, (int)imap_Tags.Vendor);
                    sWhereClause = sWhereClause + " AND (subledger.GSTIN = '' or subledger.GSTIN is null)";
                    sWhereClause = sWhereClause + " AND (subledger.iTreeId = 0)";
                }
                else
                {
                    sWhereClause = sWhereClause + " AND (mua.GSTIN = '' or mua.GSTIN is null)";
                }
                // The masked voucher type must equal 4864 exactly, a single value unlike the
                // purchase query's list.
                sb.AppendFormat(" WHERE (h.iVoucherType&0xff00 = 4864) and h.iVoucherType = {0} and h.iDate between {1} and {2} ", iVType, iFDate, iTDate);
                sb.AppendFormat(" AND r.iRef IS NOT NULL and h.bVersion = {0} and h.bSuspended = {1} and data.iAuthStatus = 1", (int)enumBool.False, (int)enumBool.False);
                sb.AppendFormat(" AND (mup.iTreeId = 0) AND (mua.iTreeId = 0)", (int)enumBool.False);
                sb.AppendFormat(" {0}", sFATagCondition);
                sb.AppendFormat(" {0}", sWhereClause);
                sb.AppendFormat(" ORDER BY len(h.sVoucherNo),h.sVoucherNo,h.iDate");
                strQry = sb.ToString();

                ds = objBLReg.GetData(strQry, ref stError, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        string sVoucherTypePre = string.Empty;
                        string sVoucherDesc = objBLGen.GetsAbbrByVType(Convert.ToInt32(ds.Tables[0].Rows[i]["vType"]), ref sVoucherTypePre);
                        string sSelfInvoiceNo = sVoucherDesc + ":" + Convert.ToString(ds.Tables[0].Rows[i]["VNO"]);

                        // A new instance is created for each row, so every list entry is a
                        // separate object even though the variable is shared.
                        voucher = new ClsRMCVoucherData();
                        voucher.Date = Convert.ToInt32(ds.Tables[0].Rows[i]["iDate"]);
                        voucher.iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["vType"]);
                        voucher.sVoucherName = Convert.ToString(ds.Tables[0].Rows[i]["VoucherName"]);
                        voucher.sVNO = Convert.ToString(ds.Tables[0].Rows[i]["VNO"]);
                        voucher.sBillNo = Convert.ToString(ds.Tables[0].Rows[i]["BillNo"]);
                        voucher.iBillDate = Convert.ToInt32(ds.Tables[0].Rows[i]["BillDate"]);
                        voucher.iBookNo = Convert.ToInt32(ds.Tables[0].Rows[i]["Code"]);
                        voucher.iSubLedger = Convert.ToInt32(ds.Tables[0].Rows[i]["iSubLedger"]);
                        voucher.sCutsVendor = Convert.ToString(ds.Tables[0].Rows[i]["Account"]);
                        voucher.Amount = Convert.ToDecimal(ds.Tables[0].Rows[i]["Amount"]);
                        voucher.iProductCode = Convert.ToInt32(ds.Tables[0].Rows[i]["Item"]);
                        voucher.iUnits = Convert.ToInt32(ds.Tables[0].Rows[i]["iUnit"]);
                        voucher.sUnits = Convert.ToString(ds.Tables[0].Rows[i]["FUnits"]);
                        // The stored tax amount becomes the amount, and the rate is derived as
                        // amount times 100 over Amount, rounded to two places; for example, 90 on
                        // 1000 gives 9.00. An Amount of 0 makes the decimal division throw, so the
                        // whole call returns null.
                        dAmt = Convert.ToDecimal(ds.Tables[0].Rows[i]["CGST"]);
                        voucher.CGSTAmount = dAmt;
                        dAmt = Math.Round(((dAmt * 100) / voucher.Amount), 2);
                        voucher.CGST = dAmt;
                        dAmt = Convert.ToDecimal(ds.Tables[0].Rows[i]["SGST"]);
                        voucher.SGSTAmount = dAmt;
                        dAmt = Math.Round(((dAmt * 100) / voucher.Amount), 2);
                        voucher.SGST = dAmt;
                        dAmt = Convert.ToDecimal(ds.Tables[0].Rows[i]["IGST"]);
                        voucher.IGSTAmount = dAmt;
                        dAmt = Math.Round(((dAmt * 100) / voucher.Amount), 2);
                        voucher.IGST = dAmt;
                        voucher.snarration = Convert.ToString(ds.Tables[0].Rows[i]["sNarration1"]);
                        voucher.sRemarks = Convert.ToString(ds.Tables[0].Rows[i]["Remarks"]);
                        // When iTagValue is empty, the property keeps whatever value a new
                        // ClsRMCVoucherData gives it.
                        if (Convert.ToString(ds.Tables[0].Rows[i]["iTagValue"]) != "")
                        {
                            voucher.iTagValue = Convert.ToInt32(ds.Tables[0].Rows[i]["iTagValue"]);
                        }
                        voucher.iPurPmtType = 1;
                        voucher.sMonth = Convert.ToString(ds.Tables[0].Rows[i]["sMonth"]);
                        voucher.sYear = Convert.ToString(ds.Tables[0].Rows[i]["sYear"]);
                        voucher.sProductName = Convert.ToString(ds.Tables[0].Rows[i]["Product"]);
                        voucher.iProductCategory = Convert.ToInt32(ds.Tables[0].Rows[i]["ProductCategory"]);
                        voucher.SelfInvVoucherNo = sSelfInvoiceNo;
                        lVouchers.Add(voucher);
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMExistPaymentVoucherData : GetData - " + stError);
                    return null;
                }

            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMExistPaymentVoucherData : " + e.Message);
                lVouchers = null;
                return null;
            }
            return lVouchers;
        }

        /// <summary>
        /// Keeps only the numeric ids of a comma separated id list
        /// </summary>
        private static string ToIdList(string sIds)
        {
            // Each comma-separated part that long.TryParse accepts after trimming is kept in
            // normalized form, so " 12,abc, 007" gives 12,7. Duplicates and negative values stay.
            // Text with no valid id gives an empty string, which callers treat as no vendor
            // filter.
            List<string> lIds = new List<string>();
            foreach (string sId in sIds.Split(','))
            {
                long iId;
                if (long.TryParse(sId.Trim(), out iId))
                {
                    lIds.Add(iId.ToString());
                }
            }
            // Only parsed numbers are joined, so the IN list receives nothing but digits, minus
            // signs and commas.
            return string.Join(",", lIds);
        }
    }
}
