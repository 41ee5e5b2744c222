/*
 * Read-only lookups on account, sub-ledger, product, unit, voucher-header, screen-field and
 * GST-section tables. Each method builds a SQL string, runs it through objBLreg.GetData, and maps
 * the first table of the returned DataSet into a list, flag, id or name. Tables split by year take
 * their suffix from GetiYearID.iYearID, and two methods change their query on the static
 * GSTDBCreation.bLyte_Version flag. Most methods pass the shared field error to GetData instead of
 * a local, so the last failure text stays on that field between calls. Exceptions inside the
 * query-and-map steps are caught and written to Focus8GSTBL.log, and the method then returns an
 * empty or partial list, 0, -1, an empty string or null, depending on the method.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

using DradeVel.DataStructs;
namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Returns non-group accounts of types 5, 6 and 7, skipping status 1 or 5 and any row with
        /// a non-zero tree id, ordered by isequence and paired with the parent's name. When bSelAll
        /// is false, only direct children of iGroupMasterId come back. When bSelAll is true,
        /// iGroupMasterId is ignored.
        /// </summary>
        public List<DradeVel.DataStructs.UpdateMasterData> GetAccountsLeafs(int iSubLedger, int iGroupMasterId, bool bSelAll, ref string sError)
        {
            List<DradeVel.DataStructs.UpdateMasterData> arrAcs = new List<DradeVel.DataStructs.UpdateMasterData>();
            try
            {
                // Only the sign of iSubLedger matters: any value above 0 switches both the inner
                // leaf query and the parent join to vmCore_SubLedger.
                string sTable = "vmCore_Account";
                if (iSubLedger > 0)
                {
                    sTable = "vmCore_SubLedger";
                }
                StringBuilder sbAccountSearch = new StringBuilder();
                {
                    // Every fragment goes through AppendFormat, even with no arguments, so a
                    // literal brace added to any of them must be written doubled or the call
                    // throws FormatException.
                    sbAccountSearch.AppendFormat("SELECT t.iMasterId,t.sName,t.sCode,ISNULL(v.sName,'') GroupName,t.GSTIN,t.StateCode,t.CountryCode,t.BusinessTypes,t.TypeofTaxpayers", new object[0]);
                    sbAccountSearch.AppendFormat(" FROM (", new object[0]);
                    // CountryCode is the constant 0, so every returned item has iCountryCode 0.
                    // StateCode comes from GSTStateName, with nulls turned into 0.
                    sbAccountSearch.AppendFormat(" SELECT vm.iMasterId,vm.sName,vm.sCode,isnull(iparentid, 0) as iparentid,ISNULL(vm.GSTIN, '') as GSTIN,ISNULL(vm.GSTStateName, 0) StateCode,0 CountryCode,", new object[0]);
                    sbAccountSearch.AppendFormat(" ISNULL(vm.BusinessTypes, 0) BusinessTypes ,ISNULL(vm.TypeofTaxpayers, 0) TypeofTaxpayers,isequence", new object[0]);
                    sbAccountSearch.AppendFormat(" FROM {0} vm", sTable);
                    sbAccountSearch.AppendFormat(" WHERE vm.bGroup = 0 and vm.iAccountType in(5, 6, 7) and vm.iMasterId<> 0 and (vm.iStatus <> 1 and vm.iStatus <> 5) and (ISNULL(vm.iTreeId, 0) = 0)", new object[0]);
                    sbAccountSearch.AppendFormat(" )t", new object[0]);
                    if (!bSelAll)
                    {
                        // Filtered path uses an inner join on the parent, so a leaf survives only
                        // if its parent row exists, equals iGroupMasterId and has a zero or null
                        // tree id. For example, iGroupMasterId 42 gives WHERE t.iparentid = 42,
                        // with the integer written unquoted.
                        sbAccountSearch.AppendFormat(" JOIN {0} v on t.iparentid = v.iMasterId", sTable);
                        sbAccountSearch.AppendFormat(" WHERE t.iparentid = {0} and (ISNULL(v.iTreeId, 0) = 0)", iGroupMasterId);
                    }
                    else
                    {
                        // Unfiltered path uses a left join, so a leaf whose parent id matches no
                        // row still passes. The missing v.iTreeId becomes 0 through ISNULL, and
                        // that leaf's GroupName comes back as an empty string.
                        sbAccountSearch.AppendFormat(" LEFT JOIN {0} v on t.iparentid = v.iMasterId", sTable);
                        sbAccountSearch.AppendFormat(" WHERE (ISNULL(v.iTreeId, 0) = 0)", new object[0]);
                    }
                    sbAccountSearch.AppendFormat(" ORDER BY t.isequence", new object[0]);

                }
                // sError goes by ref into GetData as well, so text set there reaches the caller
                // even when the method returns an empty list.
                DataSet ds = objBLreg.GetData(sbAccountSearch.ToString(), ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            DradeVel.DataStructs.UpdateMasterData arrAC = new DradeVel.DataStructs.UpdateMasterData();
                            arrAC.iMasterId = Convert.ToString(ds.Tables[0].Rows[i]["iMasterId"]);
                            arrAC.sName = Convert.ToString(ds.Tables[0].Rows[i]["sName"]);
                            arrAC.sCode = Convert.ToString(ds.Tables[0].Rows[i]["sCode"]);
                            arrAC.GroupName = Convert.ToString(ds.Tables[0].Rows[i]["GroupName"]);
                            arrAC.GSTIN = Convert.ToString(ds.Tables[0].Rows[i]["GSTIN"]);
                            // Integer columns go through Convert.ToInt32. A value that cannot
                            // convert throws into the catch below, and the rows already added stay
                            // in the list.
                            arrAC.iStateCode = Convert.ToInt32(ds.Tables[0].Rows[i]["StateCode"]);
                            arrAC.iCountryCode = Convert.ToInt32(ds.Tables[0].Rows[i]["CountryCode"]);
                            arrAC.iBusinessType = Convert.ToInt32(ds.Tables[0].Rows[i]["BusinessTypes"]);
                            arrAC.iTaxPayer = Convert.ToInt32(ds.Tables[0].Rows[i]["TypeofTaxpayers"]);
                            arrAcs.Add(arrAC);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The list is returned after a failure too, so a caller must check sError to tell
                // a partial or empty list from a real empty result.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetAccountsGrp : " + e.Message);
                sError = e.Message;
            }
            return arrAcs;
        }
        /// <summary>
        /// Returns non-group products with a zero tree id and a status other than 1 or 5, ordered
        /// by isequence, each with its parent group's name. bSelAll drops the parent filter. Unlike
        /// the account lookup, both paths use an inner join to the parent, so a product whose
        /// parent row is missing or has a non-zero tree id is never returned.
        /// </summary>
        public List<DradeVel.DataStructs.UpdateMasterData> GetProdcutsLeafs(int iGroupMasterId, bool bSelAll, ref string sError, bool bValreNixVersion = false)
        {
            List<DradeVel.DataStructs.UpdateMasterData> arrProducts = new List<DradeVel.DataStructs.UpdateMasterData>();
            try
            {
                string sqlText = string.Empty;
                // The query shape follows the global Lyte flag, but the column read below follows
                // bValreNixVersion. That parameter must be true only when the global flag is
                // true, because the non-Lyte query has no HSNName column and the lookup would
                // throw into the catch.
                if (GSTDBCreation.bLyte_Version)
                {
                    if (bSelAll)
                    {
                        // The Lyte queries differ from the others only by the extra HSNName
                        // column.
                        sqlText = "select t.iMasterId,t.sName,t.sCode,ISNULL(v.sName,'') GroupName,t.HSNSAC,t.HSNName,t.iProductCategory from ( select iMasterId, sCode, sName, isnull(iparentid,0) as iparentid,ISNULL(HSNSAC, '') as HSNSAC,ISNULL(HSNName,'') as HSNName,ISNULL(ProductCategory, 0) iProductCategory,isequence from vmCore_Product where bGroup = 0  and iMasterId<> 0 and (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 )t join vmCore_Product v on t.iparentid = v.iMasterId where v.iTreeId = 0 order by t.isequence ";
                    }
                    else
                    {
                        sqlText = string.Format("select t.iMasterId,t.sName,t.sCode,ISNULL(v.sName,'') GroupName,t.HSNSAC,t.HSNName,t.iProductCategory from ( select iMasterId, sCode, sName, isnull(iparentid,0) as iparentid,ISNULL(HSNSAC, '') as HSNSAC,ISNULL(HSNName,'') as HSNName,ISNULL(ProductCategory, 0) iProductCategory,isequence from vmCore_Product where bGroup = 0  and iMasterId<> 0 and (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 )t join vmCore_Product v on t.iparentid = v.iMasterId where t.iparentid={0} and v.iTreeId = 0 order by t.isequence ", iGroupMasterId);
                    }
                }
                else
                {
                    if (bSelAll)
                    {
                        sqlText = "select t.iMasterId,t.sName,t.sCode,ISNULL(v.sName,'') GroupName,t.HSNSAC,t.iProductCategory from ( select iMasterId, sCode, sName, isnull(iparentid,0) as iparentid,ISNULL(HSNSAC, '') as HSNSAC,ISNULL(ProductCategory, 0) iProductCategory,isequence from vmCore_Product where bGroup = 0  and iMasterId<> 0 and (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 )t join vmCore_Product v on t.iparentid = v.iMasterId where v.iTreeId = 0 order by t.isequence ";
                    }
                    else
                    {
                        sqlText = string.Format("select t.iMasterId,t.sName,t.sCode,ISNULL(v.sName,'') GroupName,t.HSNSAC,t.iProductCategory from ( select iMasterId, sCode, sName, isnull(iparentid,0) as iparentid,ISNULL(HSNSAC, '') as HSNSAC,ISNULL(ProductCategory, 0) iProductCategory,isequence from vmCore_Product where bGroup = 0  and iMasterId<> 0 and (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 )t join vmCore_Product v on t.iparentid = v.iMasterId where t.iparentid={0} and v.iTreeId = 0 order by t.isequence ", iGroupMasterId);
                    }
                }
                DataSet ds = objBLreg.GetData(sqlText, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            DradeVel.DataStructs.UpdateMasterData arrAC = new DradeVel.DataStructs.UpdateMasterData();
                            arrAC.iMasterId = Convert.ToString(ds.Tables[0].Rows[i]["iMasterId"]);
                            arrAC.sName = Convert.ToString(ds.Tables[0].Rows[i]["sName"]);
                            arrAC.sCode = Convert.ToString(ds.Tables[0].Rows[i]["sCode"]);
                            arrAC.GroupName = Convert.ToString(ds.Tables[0].Rows[i]["GroupName"]);
                            // HSNSAC on the result holds either the HSN name or the HSN/SAC code,
                            // depending on bValreNixVersion. Callers read the same property either
                            // way.
                            if (bValreNixVersion)
                            {
                                arrAC.HSNSAC = Convert.ToString(ds.Tables[0].Rows[i]["HSNName"]);
                            }
                            else
                            {
                                arrAC.HSNSAC = Convert.ToString(ds.Tables[0].Rows[i]["HSNSAC"]);
                            }
                            // The product category is stored in iTaxPayer, the field the account
                            // lookup fills with taxpayer type. A null ProductCategory arrives here
                            // as 0.
                            arrAC.iTaxPayer = Convert.ToInt32(ds.Tables[0].Rows[i]["iProductCategory"]);
                            arrProducts.Add(arrAC);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetProdcutsLeafs : " + e.Message);
                sError = e.Message;
            }
            return arrProducts;
        }
        /// <summary>
        /// Reads one voucher's GST flag nibble from the current year's header table. Returns 0 to
        /// 15 from the first matching row, 0 when no header row matches, and -1 when GetData
        /// returns null or an exception occurs.
        /// </summary>
        public int GetFlagByFiledVoucher(int iVType, string sVNo, ref string sError)
        {
            int iYearId = GetiYearID.iYearID;
            int iFlag = 0;
            string sqlText;
            try
            {
                // (0xf0 & iGSTFlag)/16 keeps bits 4 to 7 and shifts them down. For iGSTFlag 0x35
                // (53), the mask gives 0x30 (48), and 48/16 is 3. Single quotes in the voucher
                // number are doubled so it stays one string literal, and a null number is searched
                // as an empty string.
                sqlText = string.Format("select isnull((0xf0&iGSTFlag)/16,0) GSTFlag from tCore_Header_{0} where iVoucherType={1} and sVoucherNo='{2}'", iYearId, iVType, (sVNo ?? string.Empty).Replace("'", "''"));

                // GetData writes to the shared error field, not to sError. That text is copied to
                // sError only on the null-DataSet path.
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        iFlag = Convert.ToInt32(dBS.Tables[0].Rows[0]["GSTFlag"]);
                    }
                    else { return iFlag; }
                }
                else
                {
                    sError = error;
                    return -1;
                }
                return iFlag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetFlagByFiledVoucher : " + ex.Message);
                sError = ex.Message;
                return -1;
            }
        }
        /// <summary>
        /// Returns 1 when an account with this master id exists with one of the listed account
        /// types and a status other than 1 or 5. Lyte databases accept the wider type list 1, 2, 5,
        /// 6, 7, 8 and 37; others accept only 5, 6 and 7. Missing rows and errors both return 0, so
        /// 0 alone does not show that the account exists.
        /// </summary>
        public int IsCustomerVendor(int iCode)
        {
            int iFlag = 0;
            try
            {
                string sqlText = string.Empty;
                if (GSTDBCreation.bLyte_Version)
                {
                    sqlText = "select iAccountType from vmCore_Account where iMasterId=" + iCode.ToString() + " and iAccountType in(1,2,5,6,7,8,37) and (iStatus <> 1 and iStatus <> 5)";
                }
                else
                {
                    sqlText = "select iAccountType from vmCore_Account where iMasterId=" + iCode.ToString() + " and iAccountType in(5,6,7) and (iStatus <> 1 and iStatus <> 5)";
                }
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    // Assigns and returns 1 in one step. Zero rows fall through to return 0.
                    if (dBS.Tables[0].Rows.Count > 0) return iFlag = 1;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsCustomerVendor : " + error);
                    return 0;
                }
                return iFlag;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsCustomerVendor : " + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// Same check as IsCustomerVendor but against vmCore_SubLedger, and always with the narrow
        /// type list 5, 6 and 7 whatever the Lyte flag says.
        /// </summary>
        public int IsSubLedgerCustomerVendor(int iCode)
        {
            int iFlag = 0;
            try
            {
                string sqlText = string.Empty;
                sqlText = "select iAccountType from vmCore_SubLedger where iMasterId=" + iCode.ToString() + " and iAccountType in(5,6,7) and (iStatus <> 1 and iStatus <> 5)";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0) return iFlag = 1;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsSubLedgerCustomerVendor : " + error);
                    return 0;
                }
                return iFlag;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsSubLedgerCustomerVendor : " + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// Returns 1 when no GSTIN is found for the active account and 0 when one is. Query
        /// failures and exceptions also give 0.
        /// </summary>
        public int IsGSTINDefinedorNot(int iCode)
        {
            int iFlag = 0;
            string sLegalName = string.Empty;
            try
            {
                string sqlText = "select IsNull(GSTIN,'') GSTIN from vmCore_Account where iMasterId=" + iCode.ToString() + " and (iStatus <> 1 and iStatus <> 5)";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        // The GSTIN value is held in sLegalName. ISNULL in the query turns a null
                        // GSTIN into an empty string before it gets here.
                        sLegalName = Convert.ToString(dBS.Tables[0].Rows[0][0]);
                    }
                    // A missing or inactive account leaves sLegalName empty, so it yields 1, the
                    // same as an active account without a GSTIN.
                    if (sLegalName == "")
                    {
                        iFlag = 1;
                    }
                    else
                    {
                        iFlag = 0;
                    }
                    return iFlag;
                }
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsGSTINDefinedorNot : " + error);
                return 0;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsGSTINDefinedorNot : " + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// Reads iDefaultBaseUnit from mCore_Product and joins vmCore_Product only to apply the
        /// status filter. An unknown or inactive product gives 0, as does any error.
        /// </summary>
        public int GetDefaultBaseUnit(int iProductId)
        {
            int iUnitID = 0;
            try
            {
                string sqlText = "select iDefaultBaseUnit from mCore_Product m join vmCore_Product v on v.iMasterId=m.iMasterId where m.iMasterId=" + iProductId.ToString() + " and (v.iStatus <> 1 and v.iStatus <> 5)";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        // A null iDefaultBaseUnit makes Convert.ToInt32 throw on DBNull. The catch
                        // logs it and returns 0.
                        iUnitID = Convert.ToInt32(dBS.Tables[0].Rows[0][0]);
                    }
                    return iUnitID;
                }
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetDefaultBaseUnit : " + error);
                return 0;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetDefaultBaseUnit : " + e.Message);
                return 0;
            }
        }
        /// <summary>
        /// Returns 1 when the product's GST category is outside 2, 3 and 5, and 0 otherwise or on
        /// error.
        /// </summary>
        public int GetIsProdcutCategory(int iProductId)
        {
            int iFlag = 0;
            try
            {
                // The join is a left join, but the NOT IN test in WHERE drops products with no GST
                // row or a null ProductCategory, because a comparison with null is never true.
                // Such products give 0.
                string sqlText = "select m.iMasterId from mCore_Product m left Join muCore_Product_GST mu on mu.iMasterId = m.iMasterId where m.iMasterId = " + iProductId.ToString() + " and mu.ProductCategory not in(2,3,5)";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        iFlag = 1;
                    }                    
                    return iFlag;
                }
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetIsProdcutCategory : " + error);
                return 0;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetIsProdcutCategory : " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Finds the field id and column map of one voucher screen field by caption in the current
        /// year's screen-fields table. Returns a list holding at most the first match, an empty
        /// list when none match, and null when GetData returns null or an exception occurs.
        /// </summary>
        public List<ClsScreenFields> GetScreenEXFieldId(int iVoucherType, string sFieldName)
        {
            List<ClsScreenFields> arrScreenFields = new List<ClsScreenFields>();
            try
            {
                DradeVel.DataStructs.ClsScreenFields objScreenFields = new DradeVel.DataStructs.ClsScreenFields();
                // Single quotes in the caption are doubled so it stays one SQL string literal. A
                // null caption is compared as an empty string.
                string sqlText = "select VF.iFieldId,VF.iColMap from cCore_Fields F join cCore_VoucherScreenFields_" + GetiYearID.iYearID.ToString() + "  VF on F.iFieldId=VF.iUniqueId where iVoucherType=" + iVoucherType.ToString() + " and F.sCaption = '" + (sFieldName ?? string.Empty).Replace("'", "''") + "'";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        objScreenFields = new DradeVel.DataStructs.ClsScreenFields();
                        objScreenFields.iFieldId = Convert.ToInt32(dBS.Tables[0].Rows[0][0]);
                        objScreenFields.iColMap = Convert.ToInt32(dBS.Tables[0].Rows[0][1]);
                        arrScreenFields.Add(objScreenFields);
                    }
                }
                else
                {
                    return null;
                }
                return arrScreenFields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "GetScreenEXFieldId :" + ex.Message.ToString());
                arrScreenFields = null;
                return null;
            }
        }

        /// <summary>
        /// Same lookup for several captions at once, adding sCaption to each item so callers can
        /// pair rows with names. Items follow the row order the server returns, one per row.
        /// </summary>
        public List<ClsScreenFields> GetScreenFieldIds(int iVoucherType, string sFieldNames)
        {
            List<ClsScreenFields> arrScreenFields = new List<ClsScreenFields>();
            try
            {
                DradeVel.DataStructs.ClsScreenFields objScreenFields = new DradeVel.DataStructs.ClsScreenFields();
                // sFieldNames is placed verbatim inside IN (...), so it must already be a
                // comma-separated list of single-quoted SQL literals, each optionally prefixed
                // with N, with inner quotes doubled. For example, "'Rate', N'Cust''s Code'"
                // passes, while "Rate,Code", an unpaired quote, null or empty input fails, is
                // logged and returns null.
                if (!Regex.IsMatch(sFieldNames ?? string.Empty, @"^\s*[Nn]?'[^']*(?:''[^']*)*'(?:\s*,\s*[Nn]?'[^']*(?:''[^']*)*')*\s*\z"))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "GetScreenFieldIds : invalid field name list");
                    return null;
                }
                string sqlText = "select VF.iFieldId,VF.iColMap,F.sCaption from cCore_Fields F join cCore_VoucherScreenFields_" + GetiYearID.iYearID.ToString() + "  VF on F.iFieldId=VF.iUniqueId where iVoucherType=" + iVoucherType.ToString() + " and F.sCaption in (" + sFieldNames + ")";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        for(int i = 0; i < dBS.Tables[0].Rows.Count; i++)
                        {
                            objScreenFields = new DradeVel.DataStructs.ClsScreenFields();
                            objScreenFields.iFieldId = Convert.ToInt32(dBS.Tables[0].Rows[i]["iFieldId"]);
                            objScreenFields.iColMap = Convert.ToInt32(dBS.Tables[0].Rows[i]["iColMap"]);
                            objScreenFields.sCaption = Convert.ToString(dBS.Tables[0].Rows[i]["sCaption"]);
                            arrScreenFields.Add(objScreenFields);
                        }                        
                    }
                }
                else
                {
                    return null;
                }
                return arrScreenFields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "GetScreenFieldIds :" + ex.Message.ToString());
                arrScreenFields = null;
                return null;
            }
        }

        public int GetUnitIDByName(string sUnitName)
        {
            int iUnitId = 0;
            try
            {
                // Substring match with no status filter and no ORDER BY, so the first row returned
                // wins. For example, "Box" also matches a unit named "Boxes". No match or an error
                // returns 0.
                string sqlText = "select iMasterId from vmCore_Units where sName like '%" + (sUnitName ?? string.Empty).Replace("'", "''") + "%' ";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        iUnitId = Convert.ToInt32(dBS.Tables[0].Rows[0][0]);
                    }
                    return iUnitId;
                }
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetUnitIDByName : " + error);
                return 0;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetUnitIDByName : " + e.Message);
                return 0;
            }
        }
        public string GetUnitNameByID(int iUnitId)
        {
            string sUnitName = string.Empty;
            try
            {
                // Only active units are named. An unknown or inactive id, or an error, returns an
                // empty string.
                string sqlText = "select sName from vmCore_Units where iMasterid=" + iUnitId.ToString() + " and (iStatus <> 1 and iStatus <> 5)";
                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        sUnitName = Convert.ToString(dBS.Tables[0].Rows[0][0]);
                    }
                    return sUnitName;
                }
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetUnitNameByID : " + error);
                return "";
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetUnitNameByID : " + e.Message);
                return "";
            }
        }
        /// <summary>
        /// Lists the field names of the crt, srt and irt parameters in GST sections defined for
        /// voucher type iVType. Only the exact value "Purchase" in sVType reads sFocusFieldName
        /// under the listed groups. Any other value, null included, reads sColumn under group 4864.
        /// </summary>
        public List<CLSRatesColumns> GetRatesColumns(int iVType, string sVType)
        {
            List<CLSRatesColumns> arrRateColumns = new List<CLSRatesColumns>();
            CLSRatesColumns objCLSRatesColumns = new CLSRatesColumns();
            try
            {
                string sqlText = string.Empty;

                if (sVType == "Purchase")
                {
                    // iVoucherType & 0xff00 keeps the high byte, so voucher type 770 (0x0302)
                    // gives 768, which is in this list. The group test and the exact iVType test
                    // must both hold.
                    sqlText = "select sd.sFocusFieldName from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd on s.iSId=sd.iSId where s.iVoucherType&0xff00 in (768,1280,2304,2560,7936,8192) and s.iVoucherType=" + iVType.ToString() + " and (sParameterName='crt' or sParameterName='srt' or sParameterName='irt')";
                }
                else
                {
                    sqlText = "select sd.sColumn from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID.ToString() + " sd on s.iSId=sd.iSId where s.iVoucherType&0xff00 in (4864) and s.iVoucherType=" + iVType.ToString() + " and (sParameterName='crt' or sParameterName='srt' or sParameterName='irt')";
                }

                DataSet dBS = objBLreg.GetData(sqlText, ref error, 0);
                if (dBS != null)
                {
                    if (dBS.Tables[0].Rows.Count > 0)
                    {
                        // Rows map by position, not by parameter name: row 0 fills CGST, row 1
                        // fills SGST and every later row fills IGST. Each row gets its own object,
                        // with the other two properties left unset. The query sets no order, so
                        // which name lands where follows the order the server returns.
                        for (int i = 0; i < dBS.Tables[0].Rows.Count; i++)
                        {
                            if (i == 0)
                            {
                                objCLSRatesColumns = new DradeVel.DataStructs.CLSRatesColumns();
                                objCLSRatesColumns.CGST = Convert.ToString(dBS.Tables[0].Rows[i][0]);
                                arrRateColumns.Add(objCLSRatesColumns);
                            }
                            else if (i == 1)
                            {
                                objCLSRatesColumns = new DradeVel.DataStructs.CLSRatesColumns();
                                objCLSRatesColumns.SGST = Convert.ToString(dBS.Tables[0].Rows[i][0]);
                                arrRateColumns.Add(objCLSRatesColumns);
                            }
                            else
                            {
                                objCLSRatesColumns = new DradeVel.DataStructs.CLSRatesColumns();
                                objCLSRatesColumns.IGST = Convert.ToString(dBS.Tables[0].Rows[i][0]);
                                arrRateColumns.Add(objCLSRatesColumns);
                            }
                        }
                    }
                    // An empty list means GetData returned data but no section rows matched. Null,
                    // returned below, means GetData returned null or an exception occurred.
                    return arrRateColumns;
                }
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetUnitNameByID : " + error);
                return null;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetUnitNameByID : " + e.Message);
                return null;
            }
        }
    }
}
