/*
 * Stores and reads per-form tolerance settings for reconciliation in the
 * mGST_ReconciliationSettings table, with one row per setting name for each form type.
 * SaveReconciliationSettings replaces a form type's rows by deleting them and then inserting seven
 * named rows in one batch. The two read methods query those rows back and copy each known sColName
 * into the matching RecoSettings member. The 2B reader differs in two ways: it pre-fills five
 * members with -1 and counts the rows it returns. Every method sends its SQL text through
 * BL_Registry and shares the sError field for failure text.
 */
using System;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;

namespace DradeVel.BL
{
    public class BLReconciliationSettings
    {
        /// <summary>
        /// Receives error text from each BL_Registry call. It is shared by all methods of the
        /// instance and is never cleared here, so it can still hold text from an earlier call.
        /// </summary>
        string sError = string.Empty;

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal, for example A'B
        /// becomes A''B. Null stays null, and the concatenation then treats it as an empty string.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the row count from the insert batch on success, or -1 when that batch reports no
        /// rows or throws. strError is only set on the failure paths.
        /// </summary>
        public int SaveReconciliationSettings(int iCompId, RecoSettings _RS, string sFormType, ref string strError)
        {
            int i = 0;
            try
            {
                // Clears the form type's existing rows first so the inserts below never create
                // duplicate setting names. The result of this delete is overwritten and is never
                // checked.
                string sq2 = "Delete from mGST_ReconciliationSettings where sFormType = '" + EscapeSql(sFormType) + "'";
                i = new BL_Registry().GetExecute(sq2, ref sError, iCompId);

                // The seven INSERT statements run as one command. Each stores a RecoSettings value
                // as text in mIgnoreDiff under a fixed sColName, and the read methods match on
                // exactly these names.
                sq2 = "INSERT INTO mGST_ReconciliationSettings(sFormType,sColName,mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "','TaxableValue'," + _RS.TaxableValue.ToString() + ") " +
                      "INSERT INTO mGST_ReconciliationSettings(sFormType, sColName, mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "', 'CGST', " + _RS.CGST.ToString() + ")" +
                      "INSERT INTO mGST_ReconciliationSettings(sFormType, sColName, mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "', 'SGST', " + _RS.SGST.ToString() + ")" +
                      "INSERT INTO mGST_ReconciliationSettings(sFormType, sColName, mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "', 'IGST', " + _RS.IGST.ToString() + ")" +
                      "INSERT INTO mGST_ReconciliationSettings(sFormType, sColName, mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "', 'Cess', " + _RS.Cess.ToString() + ")" +
                    "INSERT INTO mGST_ReconciliationSettings(sFormType, sColName, mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "', 'IgnoreSpecialChar', " + _RS.IgnoreSpecialChar.ToString() + ")" +
                    "INSERT INTO mGST_ReconciliationSettings(sFormType, sColName, mIgnoreDiff) " +
                      "VALUES('" + EscapeSql(sFormType) + "', 'ReconcilePAN', " + _RS.ReconcilePAN.ToString() + ")";

                i = new BL_Registry().GetExecute(sq2, ref sError, iCompId);
                // A zero or negative count from the batch is treated as failure, and the error
                // text BL_Registry reported is passed back to the caller.
                if(i <= 0)
                {
                    strError = sError;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + "[BLReconciliationSettings] SaveReconciliationSettings : " + ex.Message.ToString());
                strError = ex.Message;
                return -1;
            }
            return i;
        }

        /// <summary>
        /// Builds a RecoSettings from the stored rows. A member whose row is missing keeps the
        /// value the RecoSettings constructor gave it. When GetData returns null, the defaults come
        /// back and strError is left unchanged.
        /// </summary>
        public RecoSettings GetReconciliationSettings(int iCompId,string sFormType, ref string strError)
        {
            RecoSettings RS = new RecoSettings();
            try
            {
                // isnull turns a null name into an empty string, which the loop skips, and a null
                // difference into 0. distinct removes only rows that are identical in both
                // columns.
                string sq2 = "select distinct isnull(sColName,'') sColName, isnull(mIgnoreDiff,0) mIgnoreDiff from mGST_ReconciliationSettings where sFormType = '" + EscapeSql(sFormType) + "'";
                DataSet ds2 = new BL_Registry().GetData(sq2, ref sError, iCompId);
                if (ds2 != null)
                {
                    // The name checks are independent, so if two rows share a name with different
                    // values, the row that comes later in the result wins.
                    for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(ds2.Tables[0].Rows[i]["sColName"])))
                        {
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "CGST")
                                RS.CGST = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "SGST")
                                RS.SGST = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "IGST")
                                RS.IGST = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "Cess")
                                RS.Cess = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "TaxableValue")
                                RS.TaxableValue = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "IgnoreSpecialChar")
                                RS.IgnoreSpecialChar = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "ReconcilePAN")
                                RS.ReconcilePAN = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLReconciliationSettings] GetReconciliationSettings : " + ex.Message.ToString());
                strError = ex.Message;
            }
            return RS;
        }

        /// <summary>
        /// Works like GetReconciliationSettings, but the caller can tell unsaved settings apart.
        /// TaxableValue, CGST, SGST, IGST and Cess start at -1 and keep that value when no row
        /// exists. IgnoreSpecialChar and ReconcilePAN keep their constructor values.
        /// </summary>
        public RecoSettings GetReconciliationSettings2B(int iCompId, string sFormType, ref int iRCount, ref string strError)
        {
            RecoSettings RS = new RecoSettings();
            RS.TaxableValue = -1;
            RS.CGST = -1;
            RS.SGST = -1;
            RS.IGST = -1;
            RS.Cess = -1;
            try
            {
                string sq2 = "select distinct isnull(sColName,'') sColName, isnull(mIgnoreDiff,0) mIgnoreDiff from mGST_ReconciliationSettings where sFormType = '" + EscapeSql(sFormType) + "'";
                DataSet ds2 = new BL_Registry().GetData(sq2, ref sError, iCompId);
                if (ds2 != null)
                {
                    for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                    {
                        // Adds to the caller's iRCount instead of resetting it. Passing in 0 gives
                        // the number of rows returned, including rows with an empty name. For
                        // example, seven stored rows turn an incoming 0 into 7.
                        iRCount = iRCount + 1;
                        if (!string.IsNullOrEmpty(Convert.ToString(ds2.Tables[0].Rows[i]["sColName"])))
                        {
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "CGST")
                                RS.CGST = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "SGST")
                                RS.SGST = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "IGST")
                                RS.IGST = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "Cess")
                                RS.Cess = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "TaxableValue")
                                RS.TaxableValue = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "IgnoreSpecialChar")
                                RS.IgnoreSpecialChar = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                            if (Convert.ToString(ds2.Tables[0].Rows[i]["sColName"]) == "ReconcilePAN")
                                RS.ReconcilePAN = Convert.ToDecimal(ds2.Tables[0].Rows[i]["mIgnoreDiff"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLReconciliationSettings] GetReconciliationSettings2B : " + ex.Message.ToString());
                strError = ex.Message;
            }
            return RS;
        }
    }
}
