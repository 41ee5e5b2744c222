using System;
using System.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// The GST network session the returns filing keeps (cGST_GSPSessionInfo_, as BLGSPAPI.SaveSession saves
    /// it) and the calls it logs (tGST_PayloadAPIDetails_, as BLReturnsFiling.SaveAPIDetails logs them), read
    /// back for 015's ClsDradeVel.DataSending_to_GSTN (and the web part's same step); no piece holds the reads.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>The minutes an OTP the GST network sends stays valid, as the OTP popup counts them down (10).</summary>
        private const int OTP_VALID_MINUTES = 10;

        /// <summary>
        /// The GSTIN and user's kept session: its expiry (seconds, as UpdateDatabase.DateTimeToInt gives them),
        /// application key (hex), auth token and encrypted session key; while it has not expired at lCurrent its
        /// visit is counted and lCurrent kept as its last access. Expirydt stays 0 when there is none.
        /// </summary>
        public void SessionExpiryDateTime(long lCurrent, string sGSTIN, string sUserName, ref long Expirydt, ref string sAppKey, ref string sAuthToken, ref string sSessionKey, ref string strError)
        {
            string sTable = "cGST_GSPSessionInfo_" + GetiYearID.iYearID.ToString();
            DataSet ds = new BL_Registry().GetData("select top 1 id, ISNULL(iExpiryDateTime, 0) iExpiryDateTime, sAppkeyhex, sAuthtoken, sSecurekey from " + sTable
                + " where sGSTN = @sGSTN and sUserName = @sUserName order by id desc", ref strError, 0, "@sGSTN", sGSTIN ?? string.Empty, "@sUserName", sUserName ?? string.Empty);
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return;
            }
            DataRow row = ds.Tables[0].Rows[0];
            Expirydt = Convert.ToInt64(row["iExpiryDateTime"]);
            sAppKey = Convert.ToString(row["sAppkeyhex"]);
            sAuthToken = Convert.ToString(row["sAuthtoken"]);
            sSessionKey = Convert.ToString(row["sSecurekey"]);
            if (Expirydt > lCurrent)
            {
                new BL_Registry().GetData("update " + sTable + " set iNumberofvisits = iNumberofvisits + 1, iDateTimeofLastAccess = @lCurrent where id = @id",
                    ref strError, 0, "@lCurrent", lCurrent, "@id", Convert.ToInt32(row["id"]));
            }
        }

        /// <summary>
        /// The minutes left of the OTP last requested for the GSTIN, user and return period (the latest logged
        /// call of that API name with that status), as the OTP popup counts them down; 0 when none was
        /// requested or it has lapsed.
        /// </summary>
        public double GetOTPPrvRequstedTime(string sGSTIN, string sUserName, string sRetPeriod, string sAPIName, string sStatus, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select top 1 iCreatedDateTime from tGST_PayloadAPIDetails_" + GetiYearID.iYearID.ToString()
                + " where sGSTN = @sGSTN and sUserName = @sUserName and sRetPeriod = @sRetPeriod and sAPIName = @sAPIName and sStatus = @sStatus order by iCreatedDateTime desc",
                ref strError, 0, "@sGSTN", sGSTIN ?? string.Empty, "@sUserName", sUserName ?? string.Empty, "@sRetPeriod", sRetPeriod ?? string.Empty,
                "@sAPIName", sAPIName ?? string.Empty, "@sStatus", sStatus ?? string.Empty);
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            return OTPMinutesLeft(Convert.ToInt64(ds.Tables[0].Rows[0][0]), UpdateDatabase.DateTimeToInt(DateTime.Now));
        }

        /// <summary>
        /// The minutes left of an OTP requested at lRequested (seconds) when it is lNow: its 10 minutes less the
        /// time gone, 0 once they are gone.
        /// </summary>
        public static double OTPMinutesLeft(long lRequested, long lNow)
        {
            double dLeft = OTP_VALID_MINUTES - (lNow - lRequested) / 60.0;
            return dLeft > 0 ? dLeft : 0;
        }

        /// <summary>
        /// True when the return of the form (1: GSTR1) was saved on the GST network for the GSTIN, user and
        /// return period: a "Save GSTR&lt;form&gt;" call logged with status 1, as the GSTR-1 screen logs it.
        /// </summary>
        public bool CheckSavedOrNot(string sGSTIN, string sUserName, string sRetPeriod, int iFormType, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select count(*) from tGST_PayloadAPIDetails_" + GetiYearID.iYearID.ToString()
                + " where sGSTN = @sGSTN and sUserName = @sUserName and sRetPeriod = @sRetPeriod and sAPIName = @sAPIName and sAPIAction = @sAPIAction and sStatus = '1'",
                ref strError, 0, "@sGSTN", sGSTIN ?? string.Empty, "@sUserName", sUserName ?? string.Empty, "@sRetPeriod", sRetPeriod ?? string.Empty,
                "@sAPIName", "GSTR" + iFormType.ToString(), "@sAPIAction", "Save GSTR" + iFormType.ToString());
            return ds != null && ds.Tables[0].Rows.Count > 0 && Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
        }
    }
}
