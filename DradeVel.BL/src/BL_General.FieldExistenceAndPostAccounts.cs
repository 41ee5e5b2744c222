/*
 * Checks whether voucher and master fields exist, reads and rewrites their posting-account
 * settings, and updates master default values, all by building SQL text and running it through
 * objBLreg. Table names that vary by year get the GetiYearID.iYearID suffix appended, so every
 * query targets the current year's set of tables. Reads go through GetData, which returns a
 * DataSet, and writes go through GetExecute, which returns a count. Both pass the shared error
 * member by ref, and that text is copied into the caller's ref string when a call fails. Failures
 * are written to Focus8GSTBL.log. Existence checks then return false or -1, list getters return
 * null, and update methods return -1. GetBodyFieldsPostAccountsValue builds on
 * GetBodyFieldsPostAccounts, turning its per-tax flags into YES/NO strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using System.Data;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Web;
using Newtonsoft.Json;
using FConvert = Focus.Common.DataStructs.FConvert;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// check to see if transaction field exists in the ScreenFeilds table
        /// </summary>
        public bool CheckVoucherScreenFlds(int iVoucherType, string sCaption, int bFooter, ref string strError)
        {
            try
            {
                // Counts caption matches among screen fields of one voucher type, with bFooter
                // matched exactly, so a caption placed only in the other section counts as absent.
                // SqlText only doubles quotes, and a null caption becomes '' through string
                // concatenation.
                string sqlselect = " select Count(*) from cCore_Fields a join cCore_VoucherScreenFields_" + GetiYearID.iYearID + " b on a.iFieldId = b.iUniqueId where iVoucherType = " + iVoucherType.ToString() + " and sCaption = '" + SqlText(sCaption) + "' and bFooter = " + bFooter.ToString();

                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                // A null DataSet is treated as a failed query. The shared error text is logged and
                // handed back, and the result is false.
                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        // A Count(*) query without GROUP BY returns exactly one row. The answer is
                        // therefore true for any count of one or more.
                        return Convert.ToInt32(dsResult.Tables[0].Rows[0][0]) > 0 ? true : false;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherScreenFlds : GetData - " + error);
                    strError = error;
                    return false;
                }

            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherScreenFlds : " + e.Message);
                strError = e.Message;
                return false;
            }
            // Reached when the first table has no rows. The result is false and strError is left
            // unchanged.
            return false;
        }



        /// <summary>
        /// Method to check if GST Fields exist in Masters
        /// </summary>
        public bool CheckMasterFieldExists(int iCompId, string sColumn, string sTableName, ref string strError)
        {
            try
            {
                string sqlselect = string.Empty;


                // The LIKE pattern has % on both sides, so this is a substring match. For example,
                // sColumn "GST" matches any column in sTableName whose name contains GST. Any % or
                // _ inside sColumn keeps its wildcard meaning, because SqlText only doubles
                // quotes.
                sqlselect = "SELECT 1 " +
                         "FROM INFORMATION_SCHEMA.COLUMNS " +
                         "WHERE" +
                         "    COLUMN_NAME LIKE " + "'%" + SqlText(sColumn) + "%'" + " and " +
                         "    TABLE_NAME = " + "'" + SqlText(sTableName) + "'";

                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                // Unlike the other checks, this one tests Tables.Count. An empty DataSet therefore
                // takes the else branch, which clears strError and returns false without writing
                // to the log.
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        // SELECT 1 yields one row per matching column. Only the first row is read,
                        // and its value is 1, so any match returns true.
                        return Convert.ToInt32(dsResult.Tables[0].Rows[0][0]) > 0 ? true : false;
                    }
                }
                else
                {
                    strError = string.Empty;
                    return false;
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckMasterFieldExists : " + e.Message);

                // After logging, the error message is stored and control falls through to the
                // final return false.
                strError = e.Message;
            }

            return false;
        }

        /// <summary>
        /// Method to check if GST Fields exist in Header or Footer of the Voucher
        /// </summary>
        /// <returns>1 if field exists; 0 if field does not exist; -1 if error</returns>
        public int CheckVoucherHdrBodyFldsExist(int iVoucherType, string sFieldName, int bHeader, ref string strError)
        {
            try
            {
                // The inner select keeps the voucher type only if it exists in this year's
                // cCore_Vouchers table. The count covers rows whose bHeader is 0 or 1, so a field
                // in either the header or the body counts.
                string sqlselect = "select Count(*) from cCore_VoucherFields_" + GetiYearID.iYearID + " where iVoucherType in (select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID + " where iVoucherType=" + iVoucherType.ToString() + ") and sFieldName='" + SqlText(sFieldName) + "' and bHeader in (0,1) ";

                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                // Rows.Count > 0 is tested without first checking Tables.Count, so an empty
                // DataSet throws here. The catch below turns that into -1.
                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        // Maps the count to the documented tri-state. For example, a count of 2
                        // gives 1 and a count of 0 gives 0.
                        return Convert.ToInt32(dsResult.Tables[0].Rows[0][0]) > 0 ? 1 : 0;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherHdrBodyFldsExist : GetData - " + error);
                    strError = error;
                    return -1;
                }

            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherHdrBodyFldsExist : " + e.Message);
                strError = e.Message;
                return -1;
            }

            // Reached only when the result table has no rows, which is reported as "does not
            // exist" rather than as an error.
            return 0;
        }

        /// <summary>
        /// Method to check if GST Fields exist in Voucher Master Details in Focus
        /// </summary>
        /// <returns>1 if field exists; 0 if field does not exist; -1 if error</returns>
        public int CheckVoucherScereenFieldsExist(int iVoucherType, string sCaption, int bFooter, ref string strError)
        {
            try
            {
                // Same join as CheckVoucherScreenFlds, but bFooter may be 0 or 1, so a caption in
                // either section counts. The method returns 1, 0 or -1 instead of a bool.
                string sqlselect = " select Count(*) from cCore_Fields a join cCore_VoucherScreenFields_" + GetiYearID.iYearID + " b on a.iFieldId = b.iUniqueId where iVoucherType = " + iVoucherType.ToString() + " and sCaption = '" + SqlText(sCaption) + "' and bFooter in (0,1)";

                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        return Convert.ToInt32(dsResult.Tables[0].Rows[0][0]) > 0 ? 1 : 0;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherScereenFieldsExist : GetData - " + error);
                    strError = error;
                    return -1;
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckVoucherScereenFieldsExist : " + e.Message);
                strError = e.Message;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Method to check if GST Fields exist in Voucher Master Details of GST_settings Database
        /// </summary>
        /// <returns>1 if field exists; 0 if field does not exist; -1 if error</returns>
        public int CheckGSTVoucherScereenFieldsExist(int iVoucherType, string sColumn, ref string strError)
        {
            try
            {
                // The LIKE pattern has no surrounding wildcards, so it needs the whole column name
                // to match, apart from any % or _ inside sColumn. The table checked is always this
                // year's tCore_IndtaBodyScreenData table.
                string sqlselect = "SELECT 1 " +
                                    "FROM INFORMATION_SCHEMA.COLUMNS " +
                                    "WHERE" +
                                    " COLUMN_NAME LIKE " + "'" + SqlText(sColumn) + "'" + " and " +
                                    " TABLE_NAME = " + "'tCore_IndtaBodyScreenData_" + GetiYearID.iYearID + "'";

                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        // One row per matching column, each holding 1. Any match returns 1 and an
                        // empty result falls through to 0.
                        return Convert.ToInt32(dsResult.Tables[0].Rows[0][0]) > 0 ? 1 : 0;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckGSTVoucherScereenFieldsExist : GetData - " + error);
                    strError = error;
                    return -1;
                }

            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckGSTVoucherScereenFieldsExist : " + e.Message);
                strError = e.Message;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Method to get the values of "Post To account" of Body fields
        /// </summary>
        public List<DataStructs.ClsVoucherFields> GetScreenFieldsPostAccounts(int iVoucherType, ref string strErr)
        {
            // The list is created before the query runs. A successful query with no rows therefore
            // returns an empty list, which callers can tell apart from the null returned on
            // failure.
            List<ClsVoucherFields> lstClsVoucherFiels = new List<ClsVoucherFields>();
            try
            {
                // Joins field definitions to this year's screen-field settings on iFieldId =
                // iUniqueId. This yields each field's caption together with its post-to-account
                // flag and its debit and credit accounts.
                string sqlselect = "select cf.iFieldId,cf.sCaption,cscr.bPostToAccount,cscr.iDebitAccount,cscr.iCreditAccount " +
                                   "from cCore_Fields cf JOIN cCore_VoucherScreenFields_" + GetiYearID.iYearID + " cscr ON cf.iFieldId = cscr.iUniqueId " +
                                   "where cscr.iVoucherType in (" + iVoucherType.ToString() + ")";
                
                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                if (dsResult != null)
                {
                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = dsResult.Tables[0].Rows[i];

                        // Convert.ToInt32 throws on a DBNull column, which sends control to the
                        // catch and makes the method return null. Convert.ToString turns DBNull
                        // into an empty caption.
                        lstClsVoucherFiels.Add(new ClsVoucherFields
                        {
                            iFieldId = Convert.ToInt32(dr["iFieldId"]),
                            sCaption = Convert.ToString(dr["sCaption"]),
                            bPostToAccount = Convert.ToInt32(dr["bPostToAccount"]),
                            iDebitAccount = Convert.ToInt32(dr["iDebitAccount"]),
                            iCreditAccount = Convert.ToInt32(dr["iCreditAccount"]),
                        });
                    }

                    return lstClsVoucherFiels;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetScreenFieldsPostAccounts : GetData - " + error);
                    strErr = error;
                    return null;
                }

            }
            catch (Exception e)
            {
                strErr = e.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetScreenFieldsPostAccounts : " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Method to get the values of "Post To account" of Body fields
        /// </summary>
        public List<DataStructs.AccountToPost> GetBodyFieldsPostAccounts(int iVoucherType, ref string strErr)
        {
            // Filled from the query, then given bDebitAcctToPost flags for the tax lines that have
            // debit accounts configured.
            List<AccountToPost> lstAccountToPost = new List<AccountToPost>();
            try
            {
                // In the format string, {0} is the year suffix and {1} is the voucher type. The
                // inner DISTINCT gathers each Focus field name and column pair from the four note
                // sections, for CGST, SGST, IGST and Cess only. Those columns are then joined to
                // the voucher's fields by sFieldName to pick up their debit and credit accounts.
                // Ordering by iFieldId decides which row the lookups below take when a tax name
                // appears more than once.
                string sqlselect = string.Format("SELECT a.sFieldName,a.sColumn,vf.iDebitAccount DebitAc,vf.iCreditAccount CreditAc " +
                                                 "FROM(" +
                                                 "SELECT DISTINCT sd.sFocusFieldName sFieldName, sd.sColumn FROM cGST_Sections_{0} s JOIN cGST_Sectiondetails_{0} sd ON  sd.iSId = s.iSId WHERE s.iVoucherType = {1} AND s.sSectionName IN ('CN-Sales', 'DN-Sales', 'CN-Purchase', 'DN-Purchase') AND sd.sFocusFieldName IN ('CGST', 'SGST', 'IGST', 'Cess') " +
                                                 ")a " +
                                                 "JOIN cCore_VoucherFields_{0} vf ON vf.sFieldName = a.sColumn WHERE vf.iVoucherType = {1} ORDER BY vf.iFieldId", GetiYearID.iYearID, iVoucherType);

                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                if (dsResult != null)
                {
                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = dsResult.Tables[0].Rows[i];

                        lstAccountToPost.Add(new AccountToPost
                        {
                            sFieldName = Convert.ToString(dr["sFieldName"]),
                            sColumn = Convert.ToString(dr["sColumn"]),
                            DebitAc = Convert.ToInt32(dr["DebitAc"]),
                            CreditAc = Convert.ToInt32(dr["CreditAc"]),
                        });
                    }

                    // Each tax's accounts come from its first entry in iFieldId order. Taxes with
                    // no entry keep 0, which the checks below treat as "no debit account".
                    if (lstAccountToPost.Count > 0)
                    {
                        int CGSTDebitAc = 0, SGSTDebitAc = 0, IGSTDebitAc = 0, CessDebitAc = 0;
                        int CGSTCreditAc = 0, SGSTCreditAc = 0, IGSTCreditAc = 0, CessCreditAc = 0;

                        if (lstAccountToPost.Where(x => x.sFieldName == "CGST").Count() > 0)
                        {
                            CGSTDebitAc = lstAccountToPost.Where(x => x.sFieldName == "CGST").ToList()[0].DebitAc;
                            CGSTCreditAc = lstAccountToPost.Where(x => x.sFieldName == "CGST").ToList()[0].CreditAc;
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "SGST").Count() > 0)
                        {
                            SGSTDebitAc = lstAccountToPost.Where(x => x.sFieldName == "SGST").ToList()[0].DebitAc;
                            SGSTCreditAc = lstAccountToPost.Where(x => x.sFieldName == "SGST").ToList()[0].CreditAc;
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "IGST").Count() > 0)
                        {
                            IGSTDebitAc = lstAccountToPost.Where(x => x.sFieldName == "IGST").ToList()[0].DebitAc;
                            IGSTCreditAc = lstAccountToPost.Where(x => x.sFieldName == "IGST").ToList()[0].CreditAc;
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "Cess").Count() > 0)
                        {
                            CessDebitAc = lstAccountToPost.Where(x => x.sFieldName == "Cess").ToList()[0].DebitAc;
                            CessCreditAc = lstAccountToPost.Where(x => x.sFieldName == "Cess").ToList()[0].CreditAc;
                        }

                        // CGST and SGST are flagged only as a pair, and only when both have a
                        // debit account above 0. For example, CGST debit 101 with SGST debit 0
                        // flags neither, while IGST debit 205 flags IGST on its own. Only the
                        // debit accounts decide the flags.
                        if (CGSTDebitAc > 0 && SGSTDebitAc > 0)
                        {
                            // ToList copies references, so setting the flag on element 0 changes
                            // the object held in lstAccountToPost. Only the first entry for each
                            // tax name is touched.
                            lstAccountToPost.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost = true;
                            lstAccountToPost.Where(x => x.sFieldName == "SGST").ToList()[0].bDebitAcctToPost = true;
                        }
                        if (IGSTDebitAc > 0)
                        {
                            lstAccountToPost.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost = true;
                        }
                        if (CessDebitAc > 0)
                        {
                            lstAccountToPost.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost = true;
                        }

                    }

                    // Returns the flagged list, or an empty list when the query found no matching
                    // fields.
                    return lstAccountToPost;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetBodyFieldsPostAccounts : GetData - " + error);
                    strErr = error;
                    return null;
                }

            }
            catch (Exception e)
            {
                strErr = e.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetBodyFieldsPostAccounts : " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Method to get the value of "Post To account" of Body fields
        /// </summary>
        public void GetBodyFieldsPostAccountsValue(int iVoucherType, ref string sCGSTPostAcct, ref string sIGSTPostAcct, ref string sCessPostAcct, ref string strError)
        {
            try
            {
                // The three outputs are reset to "NO" before any lookup. Anything that fails
                // later, or any tax that is missing or unflagged, therefore leaves "NO".
                sCGSTPostAcct = "NO";
                sIGSTPostAcct = "NO";
                sCessPostAcct = "NO";

                // Errors from the inner call go into sError, not strError. If the inner call
                // returns null, the Count access below throws NullReferenceException, and the
                // catch reports that in strError.
                List<AccountToPost> lstAccountToPost = GetBodyFieldsPostAccounts(iVoucherType, ref sError);

                if (lstAccountToPost.Count > 0)
                {
                    bool bIGSTVTypeAmtStatus = false;
                    // Fetches the voucher types listed for the base type "4096".
                    // bIGSTVTypeAmtStatus becomes true when iVoucherType has the same ID as one of
                    // them.
                    List<Focus.Common.DataStructs.IdNamePair> lstIGSTVType = GetVTypesByBaseVType("4096", ref sError, 0);

                    if (lstIGSTVType.Where(x => x.ID == iVoucherType).Count() > 0)
                    {
                        bIGSTVTypeAmtStatus = true;
                    }

                    // Each branch sets an output to "YES" when the matching entry carries
                    // bDebitAcctToPost. A CGST "YES" therefore implies that both CGST and SGST had
                    // debit accounts, because the pair rule above is the only place that flag is
                    // set.
                    if (bIGSTVTypeAmtStatus)
                    {
                        if (lstAccountToPost.Where(x => x.sFieldName == "CGST").Count() > 0)
                        {
                            if (lstAccountToPost.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost)
                            {
                                sCGSTPostAcct = "YES";
                            }
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "IGST").Count() > 0)
                        {
                            if (lstAccountToPost.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost)
                            {
                                sIGSTPostAcct = "YES";
                            }
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "Cess").Count() > 0)
                        {
                            if (lstAccountToPost.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                            {
                                sCessPostAcct = "YES";
                            }
                        }
                    }
                    else
                    {
                        if (lstAccountToPost.Where(x => x.sFieldName == "CGST").Count() > 0)
                        {
                            if (lstAccountToPost.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost)
                            {
                                sCGSTPostAcct = "YES";
                            }
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "IGST").Count() > 0)
                        {
                            if (lstAccountToPost.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost)
                            {
                                sIGSTPostAcct = "YES";
                            }
                        }
                        if (lstAccountToPost.Where(x => x.sFieldName == "Cess").Count() > 0)
                        {
                            if (lstAccountToPost.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                            {
                                sCessPostAcct = "YES";
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Output strings already set to "YES" before an exception keep that value. The
                // message is returned in strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetBodyFieldsPostAccountsValue : " + e.Message);
                strError = e.Message;
            }
        }

        /// <summary>
        /// Rewrites the posting settings of several screen fields for one voucher type in a single
        /// batch. Each list item becomes one UPDATE keyed by iUniqueId = iFieldId and by the
        /// voucher type. The method returns the count GetExecute reports, or -1 when that count is
        /// 0 or less or an exception occurs.
        /// </summary>
        public int UpdateScreenFeildsPostAccounts(int CompanyId, int iVoucherType, List<DataStructs.ClsVoucherFields> lstUpdatePostAccount, ref string strError)
        {
            try
            {
                StringBuilder strUpdates = new StringBuilder();

                for (int i = 0; i < lstUpdatePostAccount.Count; i++)
                {
                    // The values are formatted straight into the SQL as numbers, with
                    // bPostToAccount written as an int. The year suffix from GetiYearID picks
                    // which screen-field table is changed.
                    strUpdates.AppendFormat("update cCore_VoucherScreenFields_{0} " +
                                            "set  bPostToAccount = {1}," +
                                            "iDebitAccount = {2}," +
                                            "iCreditAccount = {3} " +
                                            "where iUniqueId = {4} and iVoucherType={5}", GetiYearID.iYearID, lstUpdatePostAccount[i].bPostToAccount, lstUpdatePostAccount[i].iDebitAccount, lstUpdatePostAccount[i].iCreditAccount, lstUpdatePostAccount[i].iFieldId,iVoucherType);
                }

                // The whole batch runs in one GetExecute call against CompanyId. A result of 0 or
                // less is treated as failure and logged with the shared error text.
                int iAffectedCount =  objBLreg.GetExecute(strUpdates.ToString(), ref error, CompanyId);
                if (iAffectedCount <= 0)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] UpdateScreenFeildsPostAccounts : GetData - " + error);
                    strError = error;
                    return -1;
                }
                return iAffectedCount;

            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] UpdateScreenFeildsPostAccounts : " + e.Message);
                strError = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// Sets new default values on GST master fields. Each list item adds two UPDATEs to one
        /// batch, the first on cCore_MasterFields and the second on cCore_MasterViewFields. The
        /// result is GetExecute's count, or -1 when that count is 0 or less or an exception occurs.
        /// </summary>
        public int UpdateMasterDefaultValue(int CompanyId, List<DataStructs.ClsMasterFields> lstMasterFields, ref string strError)
        {
            try
            {
                StringBuilder strUpdates = new StringBuilder();

                for (int i = 0; i < lstMasterFields.Count; i++)
                {
                    // The field is found by name inside the table muCore_<sMasterName>_GST. For
                    // example, sMasterName "Item" resolves to muCore_Item_GST. Both tables receive
                    // the same default text, with quotes doubled by SqlText.
                    strUpdates.AppendFormat(" Update cCore_MasterFields " +
                                                    "set sDefaultValue='" + SqlText(lstMasterFields[i].sDefaultValue) + "' where " +
                                                    " iFieldId = (select iFieldId from cCore_MasterFields where " +
                                                    " sFieldName = '" + SqlText(lstMasterFields[i].sFieldName) + "'" +
                                                    " and iTableId = (select iTableId from cCore_MasterTables where " +
                                                    "sTableName='muCore_" + SqlText(lstMasterFields[i].sMasterName) + "_GST')) " +
                                                    "Update cCore_MasterViewFields " +
                                                    "set sDefaultValue = '" + SqlText(lstMasterFields[i].sDefaultValue) + "' " +
                                                    "where  iFieldId = (select iFieldId from cCore_MasterFields where sFieldName = '" + SqlText(lstMasterFields[i].sFieldName) + "' and " +
                                                    "iTableId = (select iTableId from cCore_MasterTables where sTableName = 'muCore_" + SqlText(lstMasterFields[i].sMasterName) + "_GST')) ");
                }

                // An empty list produces an empty batch. What comes back then depends on
                // GetExecute, and any result of 0 or less becomes -1.
                int iAffectedCount = objBLreg.GetExecute(strUpdates.ToString(), ref error, CompanyId);
                if (iAffectedCount <= 0)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] UpdateMasterDefaultValue : GetData - " + error);
                    strError = error;
                    return -1;
                }
                return iAffectedCount;

            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] UpdateMasterDefaultValue : " + e.Message);
                strError = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// Returns true when the named field in the master's GST table already stores exactly
        /// sDefaultValue as its default. It returns false when no such row exists or the query
        /// fails.
        /// </summary>
        public bool IsMasterFldDefaultValueUpdate(string sFieldName, string sDefaultValue, string sMasterName, ref string strError)
        {
            try
            {
                // All three values are matched exactly after SqlText doubles their quotes. The
                // table id comes from cCore_MasterTables, looked up by the name
                // muCore_<sMasterName>_GST.
                string sqlselect = "select iFieldId from cCore_MasterFields " +
                            " where sFieldName = '" + SqlText(sFieldName) + "' " +
                            " and sDefaultValue='" + SqlText(sDefaultValue) + "'" +
                            "and iTableId = (select iTableId from cCore_MasterTables where sTableName='muCore_" + SqlText(sMasterName) + "_GST')";
                DataSet dsResult = objBLreg.GetData(sqlselect, ref error, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        // Reads iFieldId from the first match, and any positive id counts as
                        // "already set".
                        return Convert.ToInt32(dsResult.Tables[0].Rows[0][0]) > 0 ? true : false;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsMasterFldDefaultValueUpdate : GetData - " + error);
                    strError = error;
                    return false;
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsMasterFldDefaultValueUpdate : " + e.Message);
                strError = e.Message;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal, for example
        /// turning it's into it''s. A null argument is returned as null, and the callers' string
        /// concatenation then renders it as empty text.
        /// </summary>
        private static string SqlText(string sValue)
        {
            return sValue == null ? sValue : sValue.Replace("'", "''");
        }
    }
}
