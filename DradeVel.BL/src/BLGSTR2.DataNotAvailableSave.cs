/*
 * Saves a data-not-available entry and all its lines with one batched SQL script that runs as a
 * single transaction, passing every value as a named parameter through BL_Registry.GetData. The
 * caller supplies no ids: the script reads the current maximums of the year's two tables under
 * locks, derives the header id and the line ids from them, and ends with a select that hands the
 * new header id back.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR2
    {
        /// <summary>
        /// Saves the GSTR-2A documents not available in the accounts that the GSTR-2A screen keeps
        /// for posting: one month's entry (tGST_DataNA_, under the next iDNAId) and its lines
        /// (tGST_DataNADetails_, the next iBodyIds, not yet posted), the tables GSTDBCreation makes
        /// and the data-not-available posting reads. The new entry's id, or -1 with the reason in
        /// strError when it is not saved.
        /// </summary>
        public int SaveGSTRTransactions(int iCompId, GST_DataNA objNA, List<GST_DataNADetails> lstNADetails, ref string strError)
        {
            try
            {
                // The year id is joined into both table names as text, because table names cannot
                // be SQL parameters, so the save goes to the tables of the current GetiYearID
                // year.
                string sYear = GetiYearID.iYearID.ToString();
                // lstValues is a flat list of name and value pairs, with the header's pairs first
                // and each line's pairs appended below.
                List<object> lstValues = new List<object> { "@iMonth", objNA.iMonth, "@iUserId", objNA.iUserId, "@iCreatedDate", objNA.iCreatedDate, "@iCreatedTime", objNA.iCreatedTime };
                StringBuilder sbQry = new StringBuilder();
                // XACT_ABORT makes any runtime error roll back the whole transaction, so a header
                // is never left without its lines. NOCOUNT keeps insert row counts from coming
                // back ahead of the final select.
                sbQry.Append("SET NOCOUNT ON; SET XACT_ABORT ON; BEGIN TRAN;");
                // UPDLOCK with HOLDLOCK keeps the range that was read locked until COMMIT, so two
                // saves running at once cannot take the same next id.
                sbQry.Append(" declare @iDNAId int = (select isnull(max(iDNAId), 0) + 1 from tGST_DataNA_" + sYear + " WITH (UPDLOCK, HOLDLOCK));");
                // @iBodyId holds the highest existing line id, not the next one; each line adds
                // its one-based position. Example: a highest id of 40 and three lines give 41, 42
                // and 43.
                sbQry.Append(" declare @iBodyId int = (select isnull(max(iBodyId), 0) from tGST_DataNADetails_" + sYear + " WITH (UPDLOCK, HOLDLOCK));");
                sbQry.Append(" insert into tGST_DataNA_" + sYear + " (iDNAId, iMonth, iUserId, iCreatedDate, iCreatedTime) values (@iDNAId, @iMonth, @iUserId, @iCreatedDate, @iCreatedTime);");
                // With an empty lstNADetails only the header row is inserted, and its id is still
                // returned.
                for (int i = 0; i < lstNADetails.Count; i++)
                {
                    GST_DataNADetails objLine = lstNADetails[i];
                    // The per-line prefix, such as @p0_ or @p1_, keeps parameter names unique
                    // within the single script.
                    string p = "@p" + i.ToString() + "_";
                    sbQry.Append(" insert into tGST_DataNADetails_" + sYear + " (iBodyId, iDNAId, sBillNo, iBillDate, iVendor, sGSTIN, sBusinessType, iProduct, sHSNSAC, fINVValue, fTaxableValue, fCGST, fSGST, fIGST, fCess, iVoucherPost, sFillingstatus)");
                    sbQry.Append(" values (@iBodyId + " + (i + 1).ToString() + ", @iDNAId, " + p + "sBillNo, " + p + "iBillDate, " + p + "iVendor, " + p + "sGSTIN, " + p + "sBusinessType, " + p + "iProduct, " + p + "sHSNSAC,");
                    // Amounts are sent as invariant-culture strings, so the decimal point does not
                    // depend on the current culture, and are cast to decimal(18,2) on insert.
                    sbQry.Append(" CAST(" + p + "fINVValue AS decimal(18,2)), CAST(" + p + "fTaxableValue AS decimal(18,2)), CAST(" + p + "fCGST AS decimal(18,2)), CAST(" + p + "fSGST AS decimal(18,2)),");
                    sbQry.Append(" CAST(" + p + "fIGST AS decimal(18,2)), CAST(" + p + "fCess AS decimal(18,2)), 0, " + p + "sFillingstatus);");
                    // Null strings are stored as empty strings.
                    lstValues.AddRange(new object[] {
                        p + "sBillNo", objLine.sBillNo ?? string.Empty, p + "iBillDate", objLine.iBillDate, p + "iVendor", objLine.iVendor, p + "sGSTIN", objLine.sGSTIN ?? string.Empty,
                        p + "sBusinessType", objLine.sBusinessType ?? string.Empty, p + "iProduct", objLine.iProduct, p + "sHSNSAC", objLine.sHSNSAC ?? string.Empty,
                        p + "fINVValue", objLine.fINVValue.ToString(CultureInfo.InvariantCulture), p + "fTaxableValue", objLine.fTaxableValue.ToString(CultureInfo.InvariantCulture),
                        p + "fCGST", objLine.fCGST.ToString(CultureInfo.InvariantCulture), p + "fSGST", objLine.fSGST.ToString(CultureInfo.InvariantCulture),
                        p + "fIGST", objLine.fIGST.ToString(CultureInfo.InvariantCulture), p + "fCess", objLine.fCess.ToString(CultureInfo.InvariantCulture),
                        p + "sFillingstatus", objLine.sFillingstatus ?? string.Empty });
                }
                sbQry.Append(" COMMIT TRAN; select @iDNAId");
                DataSet ds = new BL_Registry().GetData(sbQry.ToString(), ref strError, iCompId, lstValues.ToArray());
                // A missing table or row means the script gave back no id.
                if (ds == null || ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0)
                {
                    return -1;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0][0]);
            }
            catch (Exception ex)
            {
                // Any exception ends here, including one caused by a null objNA or lstNADetails.
                // Its message goes to strError and to the log file before -1 is returned.
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] SaveGSTRTransactions : " + ex.Message);
                return -1;
            }
        }
    }
}
